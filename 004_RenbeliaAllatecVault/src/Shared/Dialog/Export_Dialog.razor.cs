/*
 * Code-behind for a MudBlazor dialog that exports the given vault items from the active vault in
 * one of three ways: to a file, to another vault, or over the local network via a QR code. The
 * steps are pages of a carousel, and each action moves to a page by index. The shared AppData
 * state supplies the active vault, the key chain and saving.
 */
using BetterLists;

using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Vault;

using Microsoft.AspNetCore.Components;

using MudBlazor;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using static Renbelia.Allatec.Vault.Shared.Dialog.Export_Dialog;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public partial class Export_Dialog : IDisposable
    {
        /// <summary>
        /// The hosting dialog instance that Close uses to dismiss the dialog.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        [Parameter, EditorRequired] public List<VaultItemDescription> Items { get; set; }
        
        [Parameter] public string Text { get; set; }

        [Parameter] public bool ConvertToJson { get; set; } = true;
        /// <summary>
        /// Cast to the carousel page index after the first render, so choose opens page 0 and qr
        /// opens page 1, the same page ExportToQrCode shows.
        /// </summary>
        [Parameter] public ExportType Type { get; set; }
        [Inject] IFolderPicker fp { get; set; }
        [Inject] ISnackbar sb { get; set; }
        [Inject] AppData ad { get; set; }


        private bool remove_from_source = false;
        public enum ExportType { choose, qr }
        /// <summary>
        /// True when at least one item has an "HMAC" property key.
        /// </summary>
        private bool ExportHasFile => Items.Where(x => x.Properties.ContainsKey("HMAC")).Any();
        /// <summary>
        /// Bound from the markup and only usable after rendering, which is why the starting page is
        /// set in OnAfterRender rather than OnInitialized.
        /// </summary>
        MudCarousel<object> carousel;

        private QrExportTop current_export;
        private string transfer_export;
        VaultSelectionComboBox export_vault;
        protected override void OnInitialized()
        {
            // Built once from Items; GetExportString serializes this same object.
            current_export = new QrExportTop(Items);
            base.OnInitialized();
        }
        protected override void OnAfterRender(bool firstRender)
        {
            // Moving only on the first render keeps later re-renders from resetting the page the
            // user moved to.
            if (!firstRender)
                return;
            NavigateTo((int)Type);
        }
        private void ExportToQrCode()
        {
            NavigateTo(1);
        }
        private string GetExportString()
        {
            return Serializer.SerializeObject(current_export);
        }

        private async Task OpenExportPort(byte[] transfer_id)
        {
            SocketDataTransfer ft = new SocketDataTransfer(58970);
            // The total stream length is computed first and given to StartServer along with the
            // transfer id, before ExportToPackets pushes the data through ft.Send and Flush sends
            // what is left.
            var stream_length = ad.State.Vaults.Active.GetExportToStreamLength(Items);
            ft.StartServer(stream_length, transfer_id);
            await Task.Run(() => ad.State.Vaults.Active.ExportToPackets(Items, ft.Send));
            await Task.Run(() => ft.Flush());
        }

        /// <summary>
        /// Shows the QR code of a transfer from this machine and serves the items to the device
        /// that scans it.
        /// </summary>
        private void ExportToLocalNetwork()
        {
            // This payload carries this machine's local IP, and its TransferId is the one the
            // server is started with.
            var transfer = new QrExportTop(SocketDataTransfer.GetLocalIPAddress());
            transfer_export = Serializer.SerializeObject(transfer);
            // Not awaited, so the dialog switches to page 3 while the server waits for the
            // scanning device.
            _ = Task.Run(() => OpenExportPort(transfer.TransferId));
            NavigateTo(3);
        }

        private void ExportToVault()
        {
            foreach (VaultItemDescription item in Items)
            {
                // The remove_from_source flag is passed to MoveItem for every item.
                ad.State.Vaults.Active.MoveItem(item, export_vault.Value, ad.State.KeyChain, remove_from_source);
            }
            // Saved once, after all items have been moved.
            ad.State.SaveAll();
            sb.Add($"Exported items to vault \"{export_vault.Value.Info.Name}\".", Severity.Success);
            Close();
        }
        private void NavigateTo(int index)
        {
            carousel.MoveTo(index);
        }
        private void Close()
        {
            MudDialog.Close();
        }
        private async Task ExportToFile()
        {
            string path = await fp.SaveAsFile("Export to File", "export.peli");
            // A null or empty path means no file was chosen, and the dialog stays open.
            if (string.IsNullOrEmpty(path))
                return;
            try
            {
                // File.OpenWrite does not truncate an existing file, so a shorter export would
                // otherwise leave old bytes at the end.
                if (File.Exists(path))
                    File.Delete(path);

                using (FileStream w = File.OpenWrite(path))
                {
                    await ad.State.Vaults.Active.ExportPeliToStream(Items, w);
                    sb.Add($"Exported selected items.", Severity.Success);
                }
                
            }
            catch (Exception ex)
            {
                // The error message is shown in a snackbar, and the dialog still closes
                // afterwards.
                sb.Add($"Error while exporting items: {ex.Message}", Severity.Error);
            }
            Close();
        }

        void IDisposable.Dispose()
        {
        }
    }
}
