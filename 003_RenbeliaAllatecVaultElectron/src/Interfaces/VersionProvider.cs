/*
 * Exposes the app version by asking Electron each time the property is read.
 */
using ElectronNET.API;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Electron.Interfaces
{
    public class VersionProvider : Shared.Services.Interfaces.IVersionProvider
    {
        public Task<string> Version => ElectronNET.API.Electron.App.GetVersionAsync();
    }
}
