// Stand-in for Electron's main process. Like Electron's own host it starts the app with
// /electronPort=N (its socket.io port) and /electronWebPort=M (the page's port), then answers the
// events the app emits: createBrowserWindow (the window is the browser a person points at the
// printed address), showOpenDialog and showSaveDialog (the path is typed on this program's standard
// input; an empty line cancels), appGetVersion (this package's version), appQuit and appRelaunch
// (ending the app, and starting it again).
// Usage: node main.js [app command...]; the default command runs the built app.
const http = require('http');
const net = require('net');
const path = require('path');
const readline = require('readline');
const { spawn } = require('child_process');
const pkg = require('./package.json');

const root = path.resolve(__dirname, '..', '..');
const app_command = process.argv.length > 2 ? process.argv.slice(2) : [
  'dotnet', path.join(root, '003_RenbeliaAllatecVaultElectron', 'src', 'bin', 'Debug', 'net10.0', 'Renbelia.Allatec.Vault.Electron.dll')
];

const input = readline.createInterface({ input: process.stdin });
const answers = [];
const waiting = [];
input.on('line', line => (waiting.length ? waiting.shift()(line) : answers.push(line)));
input.on('close', () => { while (waiting.length) waiting.shift()(''); });
function ask(question) {
  console.log(question);
  return new Promise(resolve => (answers.length ? resolve(answers.shift()) : waiting.push(resolve)));
}

function free_port() {
  return new Promise(resolve => {
    const server = net.createServer().listen(0, '127.0.0.1', () => {
      const port = server.address().port;
      server.close(() => resolve(port));
    });
  });
}

async function main() {
  const socket_port = Number(process.env.ELECTRON_PORT) || await free_port();
  const web_port = Number(process.env.ELECTRON_WEB_PORT) || await free_port();
  const server = http.createServer();
  const io = require('socket.io')(server);
  let app = null;
  let relaunch = false;
  let window_id = 0;

  function start_app() {
    relaunch = false;
    const [command, ...args] = app_command;
    app = spawn(command, [...args, `/electronPort=${socket_port}`, `/electronWebPort=${web_port}`],
      { cwd: path.dirname(args[args.length - 1] || root), stdio: ['ignore', 'inherit', 'inherit'] });
    app.on('exit', code => {
      if (relaunch) { start_app(); return; }
      console.log(`The app ended (${code}).`);
      process.exit(code || 0);
    });
  }

  io.on('connection', socket => {
    socket.on('createBrowserWindow', (options, load_url) => {
      window_id++;
      console.log(`Window ${window_id}: open ${load_url || `http://localhost:${web_port}`} in a browser.`);
      socket.emit('BrowserWindowCreated', window_id);
    });
    socket.on('showOpenDialog', async (browser_window, options, guid) => {
      const filters = ((options && options.filters) || []).map(f => `${f.name} (${f.extensions.join(', ')})`).join('; ');
      const answer = (await ask(`Open dialog${filters ? ` [${filters}]` : ''}: type the path of the file to open (empty to cancel):`)).trim();
      socket.emit('showOpenDialogComplete' + guid, answer ? [answer] : []);
    });
    socket.on('showSaveDialog', async (browser_window, options, guid) => {
      const title = (options && options.title) || 'Save';
      const name = (options && options.defaultPath) || '';
      const answer = (await ask(`${title} (${name}): type the path to save to (empty to cancel):`)).trim();
      socket.emit('showSaveDialogComplete' + guid, answer);
    });
    socket.on('appGetVersion', () => socket.emit('appGetVersionCompleted', pkg.version));
    socket.on('appRelaunch', () => { relaunch = true; });
    socket.on('appQuit', () => app && app.kill());
  });

  server.listen(socket_port, '127.0.0.1', start_app);
}

main();
