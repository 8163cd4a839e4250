using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    public partial class VidActions : ComponentBase
    {
        private FileManager fm;
        /// <summary>
        /// This is the item to edit.
        /// </summary>
        [Parameter, EditorRequired]
        public KeyValuePair<string, VaultItemData> context { get; set; }

        /// <summary>
        /// Determines when an item is hidden.
        /// </summary>
        [Parameter, EditorRequired]
        public Func<VaultItemData, bool> IsHidden { get; set; }

        /// <summary>
        /// Called when the user requests that the data point be unhidden.
        /// </summary>
        [Parameter, EditorRequired]
        public Action<VaultItemData> ToggleHidden { get; set; }

        /// <summary>
        /// Called when the user requests a customized copy action.
        /// </summary>
        [Parameter, EditorRequired]
        public Func<string, Task> CopyText { get; set; }

        /// <summary>
        /// Function to get a data's text (truncated if the user is hiding it or 
        /// unhidden if the user is currently viewing it).
        /// </summary>
        [Parameter, EditorRequired]
        public Func<VaultItemData, bool, string> GetDataText { get; set; }

        /// <summary>
        /// Clears the given item to empty.
        /// </summary>
        [Parameter, EditorRequired]
        public Func<VaultItemData, Task> ClearDataPoint { get; set; }


        /// <summary>
        /// This is the data to edit that represents the selected property to
        /// change metadata/display for.
        /// </summary>
        [Parameter, EditorRequired] 
        public VaultItemData Settings { get; set; }

        /// <summary>
        /// Callback to save the changes made.
        /// </summary>
        [Parameter, EditorRequired]
        public Action SaveChanges { get; set; }

        /// <summary>
        /// Called to set a name for a particular data property.
        /// </summary>
        [Parameter, EditorRequired]
        public Action<string> SetName { get; set; }
        /// <summary>
        /// Called to set a description for a particular data property.
        /// </summary>
        [Parameter, EditorRequired]
        public Action<string> SetDescription { get; set; }

        /// <summary>
        /// Called to set the preview or template for a particular data property.
        /// </summary>
        [Parameter, EditorRequired]
        public Action<string> SetPreview { get; set; }

        /// <summary>
        /// This is the item to modify metadata for.
        /// </summary>
        [Parameter, EditorRequired]
        public VaultItem Item { get; set; }
        /// <summary>
        /// Runs the parent's save callback synchronously; the success message appears even if that
        /// callback did nothing.
        /// </summary>
        private void Save()
        {
            SaveChanges();
            snack_bar.Add("Saved changes to item.", Severity.Success);
        }
        /// <summary>
        /// Decrypts the whole Item, not only the selected data point.
        /// </summary>
        private async Task OpenFile()
        {
            // Relies on fm being rendered; calling this before first render would hit a null
            // reference.
            await fm.Decrypt(Item);
        }

        /// <summary>
        /// Injected but not used by the methods here.
        /// </summary>
        [Inject]
        private AppData ad { get; set; }

        [Inject]
        private IFolderPicker folder { get; set; }

        [Inject]
        private ISnackbar snack_bar { get; set; }
    }
}
