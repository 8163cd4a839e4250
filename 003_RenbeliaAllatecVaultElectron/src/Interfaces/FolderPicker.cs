/*
 * Implements the shared picker service with Electron's native open and save dialogs, attached to
 * the first browser window. Both methods build their options and return Electron's dialog task
 * directly, so callers await the chosen paths once the user closes the dialog. Folder picking
 * always throws NotSupportedException.
 */
using ElectronNET.API;
using ElectronNET.API.Entities;
using System.Linq;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Electron.Interfaces
{
    public class FolderPicker : Shared.Services.Interfaces.IFolderPicker
    {
         public Task<string[]> PickFile()
         {
            // FirstOrDefault yields null when no window exists, unlike SaveAsFile's First.
            var browserWindow = ElectronNET.API.Electron.WindowManager.BrowserWindows.FirstOrDefault();

            var options = new OpenDialogOptions
            {
                Filters = new[]
                {
                    new FileFilter()
                    {
                        Name = "Other Export (Auto-Detect)",
                        Extensions = new[] { "json"}
                    },
                    new FileFilter()
                    {
                        Name = "Allatec Export",
                        Extensions = new[] { "peli" }
                    },
                    new FileFilter()
                    {
                        Name = "Any File",
                        Extensions = new[] { "*" }
                    },
                },
                Properties = new OpenDialogProperty[] { OpenDialogProperty.openFile }
            };

            return ElectronNET.API.Electron.Dialog.ShowOpenDialogAsync(browserWindow, options);
         }

        public Task<string> PickFolder()
        {
            throw new System.NotSupportedException();
        }

        public Task<string> SaveAsFile(string title, string file_name)
        {
            // First throws InvalidOperationException if no browser window is open.
            var browserWindow = ElectronNET.API.Electron.WindowManager.BrowserWindows.First();

            var saveOptions = new SaveDialogOptions
            {
                DefaultPath = file_name,
                Title = title
            };

            return ElectronNET.API.Electron.Dialog.ShowSaveDialogAsync(browserWindow, saveOptions);
        }
    }
}
