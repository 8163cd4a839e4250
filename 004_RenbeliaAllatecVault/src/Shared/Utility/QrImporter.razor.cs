/*
 * Scans QR codes through a BarcodeReader and rebuilds a multi-part Allatec Vault export from them,
 * then imports its items into the active vault once the user confirms. OnBarcodeReceived accepts
 * parts only in index order and counts progress against the part count of the first part. When the
 * last part arrives, it joins the parts with QrExport.CombineExports and deserializes a
 * QrExportTop. HandleImport either stores the items the export carries or, for an export that is
 * not self-contained, downloads packets from its host over a socket and feeds them to the vault's
 * packet import. Start and Stop reset the set and start or stop decoding.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BlazorBarcodeScanner.ZXing.JS;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Dialog;
using MudBlazor;
using BetterLists;
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.Utility
{
    public class QrImporter : ComponentBase
    {
        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public EventCallback<BarcodeReceivedEventArgs> OnBananoVaultExportDetect { get; set; }

        [Parameter]
        public EventCallback OnCompletedImport { get; set; }

        [Inject]
        private IDialogService dialog { get; set; }

        [Inject]
        private ISnackbar snack_bar { get; set; }

        [Inject]
        private IDialogService dialog_service { get; set; }

        [Inject]
        private AppData ad { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BarcodeReader>(0);
            builder.AddAttribute(1, "ShowResult", false);
            builder.AddAttribute(2, "ShowReset", false);
            builder.AddAttribute(3, "ShowStart", false);
            builder.AddAttribute(4, "ShowToggleTorch", false);
            builder.AddAttribute(5, "Title", (string)null);
            builder.AddAttribute(6, "ChangeVideoSourceDescription", (string)null);
            builder.AddAttribute(7, "OnBarcodeReceived", EventCallback.Factory.Create<BarcodeReceivedEventArgs>(this, OnBarcodeReceived));
            builder.AddAttribute(8, "VideoStyle", "border-radius: 25px; background-color: black;");
            // reader is assigned only here, once the BarcodeReader has rendered, so Start and Stop
            // need this component to have rendered first.
            builder.AddComponentReferenceCapture(9, value => reader = (BarcodeReader)value);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(10);
            builder.AddAttribute(11, "Color", Color.Info);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, status)));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(14);
            builder.AddAttribute(15, "Color", Color.Error);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, error)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns to expecting part 0 of a set with an unknown count and no parts kept; status and
        /// error keep their texts.
        /// </summary>
        private void Reset()
        {
            index = 0;
            target_length = 0;
            mode = Mode.waiting;
            scan_type = ScanType.none;
            read_qr_exports.Clear();
        }

        /// <summary>
        /// Drops any parts read so far before decoding starts, so scanning begins a fresh set.
        /// </summary>
        public async Task Start()
        {
            Reset();
            await reader.StartDecoding();
        }

        public async Task Stop()
        {
            Reset();
            await reader.StopDecoding();
        }

        private async Task OnBarcodeReceived(BarcodeReceivedEventArgs args)
        {
            // A Banano vault import link stops scanning and is handed to the parent instead of
            // being parsed as a Allatec export.
            if (args.BarcodeText.StartsWith("https://vault.banano.cc/import-wallet"))
            {
                Stop();
                await OnBananoVaultExportDetect.InvokeAsync(args);
                return;
            }

            // While an import runs, further scans are dropped, so showing the last code again
            // cannot start a second import.
            if(mode == Mode.busy) { return; }
            try
            {
                // GetPart returns null for text that is not an export part; that shows an error
                // but keeps the parts already read.
                var qr_export = QrExport.GetPart(args.BarcodeText);

                if (qr_export == null)
                {
                    error = $"Unrecognized QR code.";

                    StateHasChanged();
                    return;
                }

                if (qr_export is QrExport qr_part)
                {
                    // If you are not retrieving a QR code export, then barf... You are retrieving some other type of QR code
                    if (scan_type != ScanType.qr_export && scan_type != ScanType.none)
                    {
                        error = $"Invalid QR code.";
                        StateHasChanged();
                        return;
                    }
                    // Ensure you only read in export if you have started reading exports, or haven't started at all
                    if (mode != Mode.waiting && scan_type != ScanType.qr_export)
                    {
                        StateHasChanged();
                        return;
                    }

                    // if mode is waiting, then this is the first export, so store the length...
                    if (mode == Mode.waiting)
                    {
                        target_length = qr_part.Length;
                    }

                    // Only the part numbered index is accepted. A repeat of the part just read
                    // (index - 1) is ignored silently, while any other number is an error. With
                    // target_length 3 and index 1, part 0 is ignored, part 1 is taken and part 2
                    // is reported as out of order.
                    if (qr_part.Index != index)
                    {
                        if (qr_part.Index == index - 1)
                        {
                            return;
                        }
                        error = $"Out of order QR code.";
                        StateHasChanged();
                        return;
                    }
                    // Each part carries the total count; a count unlike the first part's marks a
                    // part from another set, which is refused without advancing.
                    if (qr_part.Length != target_length)
                    {
                        error = $"Mismatched QR code. Is it part of the same set?";
                        StateHasChanged();
                        return;
                    }

                    // Accepting a part moves to mid_scan and advances index, so read_qr_exports
                    // always holds parts 0 to index - 1 in order.
                    mode = Mode.mid_scan;
                    scan_type = ScanType.qr_export;
                    read_qr_exports.Add(qr_part);
                    index++;
                    error = null;

                    // index now counts the parts read. With target_length 3, reading part 1 gives
                    // index 2 and a "2 / 3" status; reading part 2 gives index 3, which starts the
                    // import.
                    if (index < target_length)
                    {
                        status = $"Scanned {index} / {target_length} Allatec Vault export codes.";
                        await InvokeAsync(StateHasChanged);
                    }
                    else
                    {
                        mode = Mode.busy;
                        // combine exports, since you should have all of them now...
                        var combined = QrExport.CombineExports(read_qr_exports);

                        // The combined parts form one serialized QrExportTop; a malformed result
                        // throws into the catch below.
                        var import = Serializer.DeserializeObject<QrExportTop>(combined);

                        var imported = await HandleImport(import);

                        error = null;
                        // HandleImport returns false when the user cancels the confirmation, which
                        // gives the "Nothing was imported." status.
                        status = imported ? "Completed successfully." : "Nothing was imported.";
                        await InvokeAsync(StateHasChanged);

                        // Resetting after a finished import lets a new set be scanned without
                        // calling Start again; the status text stays.
                        Reset();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in parsing, combining or importing lands here. A failure after busy
                // is set starts the set over, so the codes can be scanned again.
                if (mode == Mode.busy) { Reset(); }
                error = "Error reading QR code, try again.";
            }

            // Refreshes after the catch too, so the error text set there is shown.
            StateHasChanged();
        }

        /// <summary>
        /// True when the items were imported; false when the user declined.
        /// </summary>
        private async Task<bool> HandleImport(QrExportTop export)
        {

            if (export.IsContained)
            {

                // The dialog gets a summary built from the export, and Result completes when the
                // user closes it.
                var response = await dialog.Show<ConfirmImport_Dialog>("Confirm Import",
                    new DialogParameters { 
                        ["Import"] = export.ToContainedImport(),
                    }) .Result;

                if (response.Canceled) 
                { 
                    Reset();
                    return false;
                }
                
                // Every item is stored before a single SaveAll, so state is saved once per import
                // rather than once per item.
                foreach(var item in export.Items)
                {
                    ad.State.Vaults.Active.Store(item);
                }

                ad.State.SaveAll();
                snack_bar.Add("Imported item(s) from QR code.", Severity.Success);
                // The completion callback is raised only when a parent bound it, and it runs
                // through the renderer's dispatcher.
                await InvokeAsync(async () => 
                {
                    if (OnCompletedImport.HasDelegate) 
                    { 
                        await OnCompletedImport.InvokeAsync();
                    }
                });
                return true;
            }
            else
            {
                // Packets pass from the download callback to the vault importer through a ring of
                // bs slots. A null slot is free, download_index is the next slot the importer
                // reads, and filled slots form one run starting there.
                int bs = 1000;
                var download_buffer = new byte[bs][];
                int download_index = 0;

                new SocketDataTransfer(58970,
                    SocketDataTransfer.ModeType.recieve, 256 * 256)
                    .DownloadFromServer(export.HostUrl, packet => { 
                        
                        // Searches forward from download_index and wraps, stopping at the slot
                        // just behind it, so bs - 1 slots are checked; with download_index 5 it
                        // checks 5 to 999, then 0 to 3. Because filled slots run on from
                        // download_index, the first free slot is the one after the newest packet,
                        // which keeps packets in arrival order. -1 means the ring is full.
                        int get_free_slot()
                        {
                            int start = download_index == 0 ? bs - 1 : download_index - 1;
                            int index = download_index;
                            while (index != start)
                            {
                                if (download_buffer[index] == null) { return index; }
                                index = (index + 1) % bs;
                            }
                            return -1;
                        }
                        
                        
                        int slot = -1;
                        do
                        {
                            // The slot is found and filled under the lock the consumer takes to
                            // free a slot and move on, so neither sees the other half done.
                            lock (download_buffer)
                            {
                                slot = get_free_slot();
                                if (slot != -1) { download_buffer[slot] = packet; }
                            }
                            // When the ring is full, the download callback waits 30 ms and
                            // retries, so the download is held until the importer frees a slot.
                            if (slot == -1) { Thread.Sleep(30); }
                        }
                        while (slot == -1);
                    }, export.TransferId);


                // ImportFromPackets calls this for each packet. It waits in 30 ms steps until the
                // slot at download_index is filled, then under the lock takes the packet, frees
                // the slot and moves to the next one, wrapping at bs.
                Func<byte[]> next_packet = () =>
                {
                    // Volatile.Read lets the wait see a slot written by the download callback
                    // without taking the lock on every check.
                    while (Volatile.Read(ref download_buffer[download_index]) == null) { Thread.Sleep(30); }
                    lock (download_buffer)
                    {
                        var packet = download_buffer[download_index];

                        download_buffer[download_index] = null;
                        download_index = (download_index + 1) % bs;
                        return packet;
                    }
                };

                // Returns true unless the user cancels the confirmation for the summary the vault
                // importer builds.
                Func<ImportSummary, Task<bool>> ask_import = async import =>
                {
                    var response = await dialog.Show<ConfirmImport_Dialog>("Confirm Import",
                        new DialogParameters
                        {
                            ["Import"] = import,
                        }).Result;

                    return !response.Canceled;
                };

                // State is saved and the success message shown only when the import went ahead.
                var imported = await ad.State.Vaults.Active.ImportFromPackets(next_packet, ask_import);
                if (imported)
                {
                    ad.State.SaveAll();
                    snack_bar.Add("Imported from file.", Severity.Success);
                }
                return imported;
            }
        }

        /// <summary>
        /// Accepted parts in index order, handed to CombineExports once all are read.
        /// </summary>
        private List<QrExport> read_qr_exports = new List<QrExport>();

        private BarcodeReader reader;
        private string status;
        private string error;

        /// <summary>
        /// Number of the next part expected, which is also the count of parts read.
        /// </summary>
        private int index;
        /// <summary>
        /// Part count of the current set, taken from its first accepted part.
        /// </summary>
        private int target_length;
        private Mode mode;
        private ScanType scan_type;

        /// <summary>
        /// waiting means no part has been read yet, mid_scan means some parts have been read, and
        /// busy means combining and importing, during which scans are ignored.
        /// </summary>
        private enum Mode
        {
            waiting, mid_scan, busy
        }

        /// <summary>
        /// none until the first export part is accepted, then qr_export for the rest of the set.
        /// </summary>
        private enum ScanType
        {
            none, qr_export
        }

    }
}
