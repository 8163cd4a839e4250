/*
 * Encrypts a picked file into a vault and exports a stored one back to disk, showing progress
 * while each runs. Both directions share the is_processing, is_done, progress, process_text and
 * cancel fields and reset them when they finish. Each starts a timer that reads the source
 * stream's position to compute a percentage and redraws only when it changes. When cancel turns
 * true, the timer closes the stream being read and the failure that follows is not reported.
 * Errors go to the snackbar, and size-limit errors offer an upgrade action.
 */
namespace Renbelia.Allatec.Vault.Shared.Vault
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Renbelia.Allatec.Vault.Services;
    using Services.Interfaces;
    using Dialog;
    using Data;
    using Data.State.Vanity.NewVaultItems;
    using Data.State.VaultsGroup.Vaults.Vault;
    using Renbelia.Allatec.Vault.Data.State.Vault;
    using Newtonsoft.Json;
    using System.IO;
    using System;
    using MudBlazor;
    using System.Threading;
    using System.Threading.Tasks;
    using Utility;
    using Microsoft.JSInterop;

    public partial class FileManager : ComponentBase
    {
        /// <summary>
        /// Called after a file is stored successfully, if anything has been assigned.
        /// </summary>
        public Action OnFileAdd { get; set; }

        [Inject]
        private AppData ad { get; set; }

        [Inject]
        private IJSRuntime js { get; set; }

        [Inject] private IFolderPicker folder { get; set; }

        [Inject]
        private ISnackbar sb { get; set; }

        [Inject]
        private IDialogService dialog { get; set; }

        /// <summary>
        /// Shown when the upgrade action on the size-limit snackbar is clicked.
        /// </summary>
        private OfflineModeLink upgrade_link;

        /// <summary>
        /// Only calls the browser-side JavaScript function filePick; no file is handled here.
        /// </summary>
        public async Task Encrypt()
        {
            await js.InvokeVoidAsync("filePick");
        }

        private bool is_processing = false;
        private bool is_done = false;
        private int progress = 0;
        private string process_text = null;

        /// <summary>
        /// Read by both progress timers; it is cleared again after each operation ends.
        /// </summary>
        private bool cancel = false;

        private async Task InputFileChange(InputFileChangeEventArgs args)
        {
            // 500,000,000 bytes is the 500 MB given in the message; larger files are refused
            // before any dialog opens.
            if (args.File.Size > 500000000)
            {
                sb.Add("File size is limited to 500 MB in the free Allatec Vault: Banano Edition.", Severity.Error, config => {
                    config.Action = "Upgrade";
                    config.ActionColor = Color.Primary;
                    config.Onclick = _ =>
                    {
                        upgrade_link.Show();
                        return Task.CompletedTask;
                    };
                }, "");

                return;
            }

            // Awaits the dialog reference's Result, so the reset below runs only after the
            // dialog's result completes.
            await dialog.Show<SaveAccount_Dialog>("Store File in Vault", new DialogParameters {
                {
                    "NewAccount", new NewFileArgs {
                        Name = args.File.Name,
                        Drive = "C",
                        Size = args.File.Size
                    } },
                {
                    "OnSave", EventCallback.Factory.Create(this, async (VaultItemSaveEventArgs sea) =>
                    {
                        try
                        {
                            is_processing = true;
                            process_text = "Encrypting " + args.File.Name;
                            await InvokeAsync(StateHasChanged);

                            // Int64.MaxValue lifts Blazor's small default read limit; the size
                            // check above is what bounds the file.
                            using var input_stream = args.File.OpenReadStream(Int64.MaxValue);

                            // Filled by Files.Add, then stored as the new item's HMAC.
                            byte[] hmac = new byte[32];

                            // Starts at once and ticks every 50 ms. For example, position
                            // 125,000,000 of a 500,000,000-byte file gives (100 * 125,000,000) /
                            // 500,000,000 = 25. An empty file reports 0 and never divides.
                            using var timer = new Timer(async _ =>
                            {
                                var previous = progress;
                                progress = args.File.Size > 0 ? (int)(100 * input_stream.Position / args.File.Size) : 0;

                                if (cancel == true)
                                {
                                    // CancelFlag makes the stream close only on the first tick
                                    // after cancel is seen.
                                    if (sea.CancelFlag == false)
                                    {
                                        input_stream.Close();
                                    }

                                    sea.CancelFlag = true;
                                }

                                if (progress != previous)
                                {
                                    await InvokeAsync(StateHasChanged);
                                }
                            }, null, 0, 50);

                            // The dialog was opened with a NewFileArgs, so the item it passes back
                            // is cast to that type.
                            var new_file = (NewFileArgs)sea.NewVaultItem;

                            // The value Add returns becomes the item's key; this is the step that
                            // reads the whole stream.
                            new_file.Key = await sea.TargetVault.Files.Add(input_stream, hmac);
                            new_file.HMAC = hmac;
                            new_file.OriginalFileName = args.File.Name;

                            is_done = true;
                            is_processing = false;

                            if (OnFileAdd != null)
                            {
                                OnFileAdd();
                            }

                            await InvokeAsync(StateHasChanged);
                        }
                        catch (Exception e)
                        {
                            // A cancel closes the stream and causes this exception, so no error is
                            // shown then.
                            if (!cancel)
                            {
                                sb.Add("Failed to encrypt file: " + e.Message, Severity.Error);
                            }
                        }
                    })
                }
            }, new DialogOptions {
                BackdropClick = false
            }).Result;

            is_done = false;
            cancel = false;
            progress = 0;
            process_text = null;
            is_processing = false;
        }

        /// <summary>
        /// Returns false only when the save dialog is dismissed; otherwise true, even when export
        /// fails or is canceled.
        /// </summary>
        public async Task<bool> Decrypt(VaultItem item)
        {
            // The HMAC is kept as JSON in the description's properties, while the key is a Base64
            // string among the item's values.
            var hmac = JsonConvert.DeserializeObject<byte[]>(item.Description.Properties["HMAC"]);
            var name = (string)item.Values["File Name"].Data;
            var size = (long)item.Values["Size"].Data;
            var key = Convert.FromBase64String((string)item.Values["Key"].Data);

            // Suggests the item's file name on the desktop as the default target.
            string out_path = await folder.SaveAsFile("Export File From Vault", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), name));

            if (out_path == null)
            {
                return false;
            }

            // Closed at the end, once the progress timer is gone.
            FileStream input_stream = null;
            try
            {
                // Reads from the active vault, not from a vault tied to the item. A missing file
                // fails here, with the message below.
                var file_path = ad.State.Vaults.Active.Files.GetEncryptedFilePath(hmac);

                input_stream = File.OpenRead(file_path);

                bool canceled = false;

                is_processing = true;
                process_text = "Decrypting " + name;
                await InvokeAsync(StateHasChanged);

                // The same progress and cancel logic as encryption, ticking every 100 ms and using
                // the stored size as the total.
                using var timer = new Timer(async _ =>
                {
                    var previous = progress;
                    progress = size > 0 ? (int)(100 * input_stream.Position / size) : 0;

                    if (cancel == true)
                    {
                        if (canceled == false)
                        {
                            input_stream.Close();
                        }

                        canceled = true;
                    }

                    if (progress != previous)
                    {
                        await InvokeAsync(StateHasChanged);
                    }
                }, null, 0, 100);

                // Reads the opened encrypted file and writes the decrypted result to out_path.
                await ad.State.Vaults.Active.Files.Export(input_stream, hmac, key, out_path);

                is_done = true;
                is_processing = false;

                await InvokeAsync(StateHasChanged);

                sb.Add("Exported file to disk.", Severity.Success);
            }
            catch (Exception e)
            {
                if (!cancel)
                {
                    sb.Add("Failed to decrypt file: " + e.Message, Severity.Error);
                }
            }

            // Runs on success and on failure, so the next operation starts with clean progress
            // state.
            is_done = false;
            cancel = false;
            progress = 0;
            process_text = null;
            is_processing = false;
            input_stream?.Dispose();

            return true;
        }
    }
}
