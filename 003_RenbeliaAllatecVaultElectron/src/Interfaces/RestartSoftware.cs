/*
 * Implements the shared restart service by quitting or relaunching the Electron app; the
 * parameterless Restart relaunches with an empty argument list.
 */
using ElectronNET.API;
using ElectronNET.API.Entities;

namespace Renbelia.Allatec.Vault.Electron.Interfaces
{
    public class RestartSoftware : Shared.Services.Interfaces.IRestartSoftware
    {
        public bool SupportsRestart => true;

        public void Close()
        {
            ElectronNET.API.Electron.App.Quit();
        }

        public void Restart()
        {
            Restart(new string[0]);
        }

        public void Restart(string[] args)
        {
            // Args are passed on to the relaunched instance.
            ElectronNET.API.Electron.App.Relaunch(new RelaunchOptions
            {
                Args = args
            });
        }
    }
}
