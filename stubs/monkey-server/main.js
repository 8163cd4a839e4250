// Stand-in for the monKey avatar server: answers GET <base><address> with an SVG monkey face drawn
// from a SHA-256 of the address, so each address gets its own picture and the same one each time.
// Usage: node main.js [port]; the port defaults to 8090. Point the app at it
// with ALLATEC_VAULT_MONKEY_URL=http://127.0.0.1:<port>/api/v1/monkey/
const http = require('http');
const crypto = require('crypto');

const port = Number(process.argv[2]) || 8090;
const colors = ['#8b5a2b', '#a0522d', '#6b4423', '#d2a56d', '#c68642', '#5c4033', '#e0ac69', '#3d2b1f'];
const backgrounds = ['#fbdd11', '#bfe3a8', '#a8d8ef', '#f5b7b1', '#d7bde2', '#f9e79f', '#abebc6', '#fad7a0'];

function draw(address) {
  const hash = crypto.createHash('sha256').update(address).digest();
  const fur = colors[hash[0] % colors.length];
  const eye_gap = 14 + hash[1] % 10, eye_size = 5 + hash[2] % 5, ear_size = 14 + hash[3] % 10;
  const mouth = 8 + hash[4] % 14, smile = hash[5] % 2 ? 10 : -4;
  return `<svg xmlns="http://www.w3.org/2000/svg" viewBox="0 0 100 100">
<rect width="100" height="100" fill="${backgrounds[hash[6] % backgrounds.length]}"/>
<circle cx="${50 - 30}" cy="45" r="${ear_size}" fill="${fur}"/><circle cx="${50 + 30}" cy="45" r="${ear_size}" fill="${fur}"/>
<circle cx="50" cy="50" r="32" fill="${fur}"/>
<ellipse cx="50" cy="58" rx="24" ry="20" fill="#f1c27d"/>
<circle cx="${50 - eye_gap / 2}" cy="42" r="${eye_size}" fill="#fff"/><circle cx="${50 + eye_gap / 2}" cy="42" r="${eye_size}" fill="#fff"/>
<circle cx="${50 - eye_gap / 2}" cy="42" r="${eye_size / 2}" fill="#222"/><circle cx="${50 + eye_gap / 2}" cy="42" r="${eye_size / 2}" fill="#222"/>
<path d="M ${50 - mouth / 2} 64 Q 50 ${64 + smile} ${50 + mouth / 2} 64" stroke="#222" stroke-width="2" fill="none"/>
</svg>`;
}

http.createServer((request, response) => {
  const address = decodeURIComponent(new URL(request.url, 'http://localhost').pathname.split('/').pop());
  if (request.method !== 'GET' || !address) {
    response.writeHead(404).end();
    return;
  }
  response.writeHead(200, { 'Content-Type': 'image/svg+xml' }).end(draw(address));
}).listen(port, '127.0.0.1', () => console.log(`monKey stand-in at http://127.0.0.1:${port}/api/v1/monkey/`));
