/*
 * Shows one folder of a vault's virtual file system, unlocks a locked vault by password, OS key or
 * keychain, and edits the folder tree through context menus, drag and drop and bulk selection. The
 * current folder's entries live in `items`, with `is_item_selected` as a parallel list of
 * selection flags matched by index, and both are rebuilt together by ResetItems. Every change to
 * the tree is followed by Vault.UpdateFileSystem and then ad.State.SaveAll. Most edits also set
 * trigger_container_refresh, which the next OnAfterRenderAsync consumes by refreshing the drop
 * container and rendering again. Navigation clears the int-keyed component reference dictionaries,
 * since they hold components from the folder shown before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Services;
using BetterLists;
using System.Runtime.CompilerServices;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Renbelia.Allatec.Vault.Shared.Vault;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;
using Microsoft.AspNetCore.Components.Routing;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;

namespace Renbelia.Allatec.Vault.Shared;

public partial class VaultBrowser
{
    [Inject] VaultClipboard vc { get; set; }
    [Inject] ContextMenuService cms { get; set; }
    [Inject] RefreshHelper rh { get; set; }

    /// <summary>
    /// Marked as required, but OnInitialized falls back to the active vault from app state when it
    /// is null.
    /// </summary>
    [Parameter, EditorRequired]
    public VaultProfile Vault { get; set; }

    /// <summary>
    /// Null at start means the vault's root FileSystem. It is reassigned on every navigation and
    /// after an unlock.
    /// </summary>
    [Parameter]
    public VirtualFolder<string> Folder { get; set; }

    /// <summary>
    /// In compact mode folder menus omit Rename and the background menu adds New Key; otherwise the
    /// reverse.
    /// </summary>
    [Parameter]
    public bool Compact { get; set; }

    /// <summary>
    /// Raised last in UnlockVault, after the items are reloaded and a refresh has been requested.
    /// </summary>
    [Parameter]
    public EventCallback OnUnlock { get; set; }

    [Inject] AppData ad { get; set; }
    [Inject] NavigationManager nav { get; set; }
    [Inject] IDialogService dialog { get; set; }

    [Inject] IOsKeyProvider windows_hello { get; set; }

    [Inject] ISnackbar snack_bar { get; set; }

    private PasswordEntry password_entry;

    [Parameter]
    public string LockedMessage { get; set; } = "Selected vault is locked.";

    /// <summary>
    /// Refreshed in OnAfterRenderAsync; the null-conditional call there tolerates it not being
    /// bound yet.
    /// </summary>
    private MudDropContainer<VaultDropItem> container;

    private MudTable<VaultDropItem> table;

    private string button_style = "text-transform: none; letter-spacing: none; box-shadow: rgba(0, 0, 0, 0.07) 0px 1px 2px, rgba(0, 0, 0, 0.07) 0px 2px 4px, rgba(0, 0, 0, 0.07) 0px 4px 8px, rgba(0, 0, 0, 0.07) 0px 8px 16px, rgba(0, 0, 0, 0.07) 0px 16px 32px, rgba(0, 0, 0, 0.07) 0px 32px 64px;";

    /// <summary>
    /// Set true while an unlock attempt runs and cleared again on the failure and success paths.
    /// </summary>
    private bool disabled_unlocking = false;

    /// <summary>
    /// Component references keyed by int, cleared on each NavigateTo so entries from another folder
    /// do not linger.
    /// </summary>
    private AutoDictionary<int, BigMudButton> folder_buttons;
    private AutoDictionary<int, VaultExpansionPanel> item_panels;
    private AutoDictionary<int, VaultRowCompact> item_rows;

    /// <summary>
    /// Parallel lists: is_item_selected[i] is the selection flag for items[i], and
    /// GetContainerFromItem and GetItemFromContainer translate by that shared index.
    /// </summary>
    private List<VaultItemDescription> items = new();
    private List<BoolContainer> is_item_selected = new();

    /// <summary>
    /// One-shot flag: setting it alone does nothing until a render runs OnAfterRenderAsync, which
    /// clears it and refreshes the container.
    /// </summary>
    private bool trigger_container_refresh = false;

    private DeleteConfirmation delete_confirmation;

    protected override void OnInitialized()
    {
        // An explicit Vault parameter wins; Folder then defaults to the root of whichever vault
        // was chosen, so Vault must be set first.
        if (Vault == null)
            Vault = ad.State.Vaults.Active;

        if (Folder == null)
            Folder = Vault.FileSystem;

        folder_buttons = new();
        item_panels = new();
        item_rows = new();

        base.OnInitialized();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Items are loaded only after the first render, once Vault and Folder have been settled by
        // OnInitialized.
        if (firstRender)
        {
            await ResetItems();
            StateHasChanged();
        }
            

        if(trigger_container_refresh)
        {
            // Cleared before the refresh so the re-render triggered below does not refresh the
            // container a second time; the early return skips the base call.
            trigger_container_refresh = false;
            container?.Refresh();
            await InvokeAsync(StateHasChanged);
            return;
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Does nothing when the vault is already loaded. The password is checked before loading so a
    /// bad login only reports and re-enables the controls; on success the folder is reset to the
    /// vault root.
    /// </summary>
    private async Task UnlockVault(LoginMethodsState.LoginMethodType login, string password)
    {
        if (Vault.IsLoaded)
            return;

        // Disabling and rendering first keeps the unlock controls inactive while the check and
        // load run.
        disabled_unlocking = true;
        await InvokeAsync(StateHasChanged);

        if (!Vault.PasswordMatches(login, password))
        {
            snack_bar.Add($"Failed to load vault, invalid login attempt.", Severity.Error);
            disabled_unlocking = false;
            await InvokeAsync(StateHasChanged);
            return;
        }

        // The full load runs on the thread pool so the UI can keep rendering while it works.
        await Task.Run(() =>
        {
            Vault.LoadAllPrivate(login, password);

        });

        Folder = Vault.FileSystem;
        snack_bar.Add($"Unlocked vault.", Severity.Success);

        disabled_unlocking = false;
        await InvokeAsync(StateHasChanged);

        // Items are rebuilt from the freshly loaded vault before other views are told to refresh
        // and OnUnlock is raised.
        await ResetItems();
        rh.CallRequestRefresh();
        await OnUnlock.InvokeAsync();
    }

    /// <summary>
    /// Asks the OS key provider for this vault's key and uses it as the password with the os_key
    /// login type. A null key re-enables the controls and stops.
    /// </summary>
    private async Task UnlockWithWindowsHello()
    {
        disabled_unlocking = true;
        await InvokeAsync(StateHasChanged);

        var key = await windows_hello.GetSecureEncryptionKey(Vault.Id, false);
        if (key == null)
        {
            disabled_unlocking = false;
            await InvokeAsync(StateHasChanged);
            return;
        }
            
        await UnlockVault(LoginMethodsState.LoginMethodType.os_key, key);

        Folder = Vault.FileSystem;
    }

    /// <summary>
    /// Reads this vault's key from the keychain and unlocks with the password login type. If the
    /// keychain was locked, the user is prompted to unlock it, and re_lock makes sure it is
    /// unloaded again afterwards.
    /// </summary>
    private async Task UnlockWithKeychain()
    {
        disabled_unlocking = true;
        await InvokeAsync(StateHasChanged);

        bool re_lock = false;
        if (!ad.State.KeyChain.Profile.IsLoaded)
        {
            re_lock = true;
            var d = dialog.Show<KeychainUnlock_Dialog>("Unlock Keychain");
            var result = await d.Result;

            if (result.Canceled)
            {
                disabled_unlocking = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }

        var key = ad.State.KeyChain.GetKey(Vault.Info.KeychainUnlockId);

        // The key has already been read, so the keychain can be put back to locked before the
        // vault unlock runs.
        if (re_lock)
            ad.State.KeyChain.Profile.Unload();

        await UnlockVault(LoginMethodsState.LoginMethodType.password, key);

        Folder = Vault.FileSystem;
    }

    /// <summary>
    /// Only sets the flag; the refresh happens on the next render, so the caller must cause one.
    /// </summary>
    public void RefreshContainer()
    {
        trigger_container_refresh = true;
    }

    /// <summary>
    /// Switches to another vault's root folder and reloads the listing.
    /// </summary>
    public async Task NavigateTo(VaultProfile v)
    {
        Vault = v;
        Folder = v.FileSystem;

        item_panels.Clear();
        folder_buttons.Clear();
        item_rows.Clear();

        trigger_container_refresh = true;
        await ResetItems();
    }

    public async Task NavigateTo(VirtualFolder<string> folder)
    {
        Folder = folder;

        item_panels.Clear();
        folder_buttons.Clear();
        item_rows.Clear();

        trigger_container_refresh = true;
        await ResetItems();
    }

    /// <summary>
    /// Renames in place, then updates and saves the file system in the order used throughout this
    /// class.
    /// </summary>
    private void RenameFolder(VirtualFolder<string> folder, string name)
    {
        folder.Name = name;

        Vault.UpdateFileSystem();
        ad.State.SaveAll();
    }

    /// <summary>
    /// Builds the menu for a click on empty space from whichever entries apply and shows it only
    /// when at least one does.
    /// </summary>
    private async Task HandleBgRightClick(MouseEventArgs args)
    {
        // root area right click

        var items = new ContextMenuContent();

        // Locking is offered only for a loaded vault not on its default password; after Unload the
        // page is force-reloaded.
        if (Vault.IsLoaded && !Vault.IsUsingDefaultPassword)
        {
            items.Add(new ContextMenuItem()
            {
                Text = "Lock",
                Action = () =>
                {
                    Vault.Unload();
                    nav.NavigateTo("/mainview/vault", true);
                }
            });

        }

        if (Vault.IsLoaded && Folder.CanAddOrRemoveItems)
        {
            items.Add(new ContextMenuItem()
            {
                Text = "New Folder",
                Action = () =>
                {
                    // Picks the first free name: with "New Folder" and "New Folder (2)" taken, the
                    // loop tries "New Folder (2)" and then settles on "New Folder (3)".
                    var name = "New Folder";

                    var num = 2;
                    while (Folder.ContainsFolderName(name))
                        name = $"New Folder ({num++})";

                    // The new folder may be renamed and may hold items; Icon holds SVG path
                    // markup.
                    Folder.AddFolder(new VirtualFolder<string>()
                    {
                        CanAddOrRemoveItems = true,
                        CanModifyFolder = true,
                        Name = name,
                        Icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9.17 6l2 2H20v10H4V6h5.17M10 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V8c0-1.1-.9-2-2-2h-8l-2-2z\"/>"
                    });

                    trigger_container_refresh = true;
                    Vault.UpdateFileSystem();

                    ad.State.SaveAll();
                    NavigateTo(Folder);
                }
            });
        }

        // When the clipboard holds folders only folders are pasted, otherwise items; the target
        // lookup receives the current folder's category.
        if (Folder is not null && Folder.CanAddOrRemoveItems && vc.ContainsAny)
        {
            // paste

            var category = Vault.GetFolderCategory(Folder);

            if (vc.ContainsFolders)
            {
                // Each target pairs a source folder with the folder to move: it is removed from
                // the source and added here.
                var targets = vc.GetPasteFolderTargets(Vault.FileSystem, Folder, category);

                if (targets.Any())
                    items.Add(new ContextMenuItem()
                    {
                        Text = "Paste",
                        Action = () =>
                        {
                            foreach (var t in targets)
                            {
                                t.Item1.RemoveFolder(t.Item2);
                                Folder.AddFolder(t.Item2);
                            }

                            // Clearing the clipboard after the move keeps the same entries from
                            // being offered for paste again.
                            vc.Clear();
                            trigger_container_refresh = true;
                            ResetItems();
                            Vault.UpdateFileSystem();
                            ad.State.SaveAll();
                        }
                    });
            }
            else
            {
                var targets = vc.GetPasteItemTargets(Vault.FileSystem, Folder, category);

                if (targets.Any())
                    items.Add(new ContextMenuItem()
                    {
                        Text = "Paste",
                        Action = () =>
                        {
                            foreach (var t in targets)
                            {
                                // Items move the same way as folders: taken out of their source
                                // folder and added to the current one.
                                t.Item1.RemoveItem(t.Item2);
                                Folder.AddItem(t.Item2, false);
                            }

                            vc.Clear();
                            trigger_container_refresh = true;
                            ResetItems();
                            Vault.UpdateFileSystem();
                            ad.State.SaveAll();
                        }
                    });
            }

            
        }

        // The New Key entry appears only in compact mode.
        if (Folder is not null && Folder.CanAddOrRemoveItems && Compact)
        {
            //new key

            items.Add(new ContextMenuItem()
            {
                Text = "New Key",
                Action = () =>
                {
                    AddKey();
                }
            });

            
        }

        if (items.Any())
            await cms.Show(args, items);
    }

    /// <summary>
    /// element is the component that raised the click, a BigMudButton or a VaultRowCompact;
    /// anything else throws. Entries are offered only for folders that allow modification.
    /// </summary>
    private async Task HandleFolderRightClick(MouseEventArgs args, VirtualFolder<string> target, object element)
    {
        var items = new ContextMenuContent();

        var folder_button = element as BigMudButton;
        var vault_row = element as VaultRowCompact;

        if (folder_button is null && vault_row is null)
            throw new();

        if (target.CanModifyFolder)
        {
            if (!Compact)
            {
                items.Add(new ContextMenuItem()
                {
                    Text = "Rename",
                    Action = () =>
                    {
                        // Only one of these references is non-null, so just the clicked component
                        // enters edit mode.
                        folder_button?.Edit();
                        vault_row?.Edit();
                    }
                });
            }

            items.Add(new ContextMenuItem()
            {
                Text = "Cut",
                Action = () =>
                {
                    // The folder stays in place until a paste moves it; the listing is reloaded.
                    vc.Cut(target, Vault);
                    NavigateTo(Folder);
                }
            });

            items.Add(new ContextMenuItem()
            {
                Text = "Delete",
                Action = () =>
                {
                    DeleteFolder(target);
                }
            });
        }

        if (items.Any())
            await cms.Show(args, items);

    }

    /// <summary>
    /// Opens the account dialog in keychain mode with a preset Password value. The dialog result is
    /// not inspected; the listing reloads only when the vault is loaded.
    /// </summary>
    public async Task AddKey()
    {
        var args = new NewKeyChainKeyArgs()
        {
            Password = "placeholder"
        };

        var parameters = new DialogParameters();
        parameters[nameof(SaveAccount_Dialog.NewAccount)] = args;
        parameters[nameof(SaveAccount_Dialog.KeychainMode)] = true;

        var dialog = this.dialog.Show<SaveAccount_Dialog>($"Save Key", parameters);
        var result = await dialog.Result;

        if (Vault.IsLoaded)
            await NavigateTo(Folder);
    }

    /// <summary>
    /// Gathers every item in the target and its subfolders through Vault.GetFromId; a lookup
    /// failure aborts with a message before anything changes. Only a non-empty folder asks for
    /// confirmation, and its items are deleted before the folder is removed from the current
    /// Folder.
    /// </summary>
    private async Task DeleteFolder(VirtualFolder<string> target)
    {
        List<VaultItemDescription> items;
        try
        {
            items = target.ViewAllItemsWithFolders().Select(x => Vault.GetFromId(x.Item2)).ToList();
        }
        catch(Exception ex)
        {
            snack_bar.Add($"Internal error occured while deleting:" + ex.Message, Severity.Error);
            return;
        }
        
        if (items.Any())
        {
            var parameters = new DialogParameters();
            parameters["ItemCount"] = items.Count;
            var dialog = this.dialog.Show<ConfirmDeleteFolder_Dialog>("Delete Folder", parameters);
            var result = await dialog.Result;

            if (result.Canceled)
                return;
        }

        foreach (var item in items)
            Vault.DeleteItem(item, true);

        Folder.RemoveFolder(target);

        Vault.UpdateFileSystem();
        ad.State.SaveAll();

        if (items.Any())
        {
            snack_bar.Add($"Folder deleted. {items.Count} item(s) have been moved to trash and will be deleted on closing.", Severity.Info, configure: config =>
            {
                config.Action = "Trash";
                config.ActionColor = Color.Primary;
                config.Onclick = (snackbar) =>
                {
                    nav.NavigateTo("/mainview/trash", false);

                    return Task.CompletedTask;
                };
            });
        }
            

        trigger_container_refresh = true;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns null when the name is valid, otherwise the message to show. Accepted names are 1 to
    /// 49 characters, because a length of 50 is rejected.
    /// </summary>
    private string ValidateRename(VirtualFolder<string> target, string name)
    {
        if (string.IsNullOrEmpty(name))
            return "Name cannot be empty.";

        if (name.Length >= 50)
            return "Name cannot be more than 50 characters.";

        // Compares against sibling folders in the current Folder, excluding the target, so keeping
        // a folder's own name passes. The == comparison is case-sensitive.
        if (Folder.ViewFolders().Where(x => x.Id != target.Id).Where(x => x.Name == name).Any())
            return "Duplicate folder names are not allowed.";

        return null;
    }

    private void ItemUpdated(MudItemDropInfo<VaultDropItem> dropItem)
    {
        // The dropzone id is a letter followed by an index; "f3" gives idx 3 and marks a folder
        // zone. int.Parse throws if the rest is not an integer.
        var c = dropItem.DropzoneIdentifier;
        int idx = int.Parse(c.Substring(1, c.Length - 1));
        
        var dest_folder = dropItem.DropzoneIdentifier[0] == 'f';

        if (dropItem.Item.IsFolder && dest_folder)
        {
            // Take(idx + 1).Last() picks the folder at position idx, the fourth for "f3", or the
            // last folder if there are fewer.
            var dest_f = Folder.ViewFoldersWithIndexes().Take(idx + 1).Last().Item2;

            // Dropping a folder onto itself changes nothing.
            if (dest_f.Id == dropItem.Item.Folder.Item2.Id)
                return;

            Folder.RemoveFolder(dropItem.Item.Folder.Item2);
            dest_f.AddFolder(dropItem.Item.Folder.Item2);

            Vault.UpdateFileSystem();
            ad.State.SaveAll();

            
            trigger_container_refresh = true;
        }

        // Drops onto zones not starting with 'f' leave both moves unapplied.
        if (dropItem.Item.IsVaultItem && dest_folder)
        {
            var dest_f = Folder.ViewFoldersWithIndexes().Take(idx + 1).Last().Item2;

            Folder.RemoveItem(dropItem.Item.VaultItem.Item2.Id);
            dest_f.AddItem(dropItem.Item.VaultItem.Item2.Id, false);

            Vault.UpdateFileSystem();
            ad.State.SaveAll();

            trigger_container_refresh = true;
        }
    }


    private bool check_all_backing = false;
    /// <summary>
    /// Pushes the value into every selection flag with SetValueNoEvent, then renders once and
    /// refreshes each panel's UI.
    /// </summary>
    private bool CheckAll
    {
        get => check_all_backing;
        set
        {
            check_all_backing = value;

            foreach (var b in is_item_selected)
                b.SetValueNoEvent(value);

            InvokeAsync(StateHasChanged);

            foreach (var p in item_panels)
                p.Value.RefreshUi();
        }
    }

    public bool IsAnyItemSelected
    {
        get
        {
            return is_item_selected.Where(x => x.Value).Any();
        }
    }

    /// <summary>
    /// Maps the selected flags back to items and lists their non-null previews one per line. It
    /// only opens the confirmation and deletes nothing itself.
    /// </summary>
    private void DeleteSelectedItemsPrompt()
    {
        var to_del = is_item_selected.Where(iis => iis.Value).Select(iis => GetItemFromContainer(iis)).ToList();
        if (!to_del.Any())
            return;

        var joined = string.Join('\n', to_del.Where(t => t.Preview != null).Select(t => t.Preview));

        delete_confirmation.Show("Delete Selected Items", "The following items will be deleted;", joined);
    }

    /// <summary>
    /// The export dialog gets the selected items. Its result is ignored and the listing is always
    /// rebuilt afterwards.
    /// </summary>
    private async Task ExportSelectedItems()
    {
        var to_export = is_item_selected.Where(iis => iis.Value).Select(iis => GetItemFromContainer(iis)).ToList();
        if (!to_export.Any())
            return;

        var parameters = new DialogParameters();
        parameters["Items"] = to_export;

        var dialog = this.dialog.Show<Export_Dialog>("Export Selected Items", parameters);
        var result = await dialog.Result;
        // Items moved out with "Remove from source" leave this folder.
        trigger_container_refresh = true;
        await ResetItems();
    }

    /// <summary>
    /// Deletes each selected item with the flag set to true and saves. No UpdateFileSystem call is
    /// made here, unlike folder changes.
    /// </summary>
    private async Task DeleteSelectedItems()
    {
        var to_del = is_item_selected.Where(iis => iis.Value).Select(iis => GetItemFromContainer(iis)).ToList();
        
        if (!to_del.Any())
            return;

        foreach (var td in to_del)
            Vault.DeleteItem(td, true);

        ad.State.SaveAll();
        trigger_container_refresh = true;
        await ResetItems();
        snack_bar.Add($"Items have been moved to trash and will be deleted on closing.", Severity.Info, configure: config =>
        {
            config.Action = "Trash";
            config.ActionColor = Color.Primary;
            config.Onclick = (snackbar) =>
            {
                nav.NavigateTo("/mainview/trash", false);

                return Task.CompletedTask;
            };
        });
        await InvokeAsync(StateHasChanged);

        

    }

    /// <summary>
    /// Single-item variant of DeleteSelectedItems, with the same save, reload and Trash shortcut.
    /// </summary>
    private async Task DeleteItem(VaultItemDescription vid)
    {
        Vault.DeleteItem(vid, true);

        ad.State.SaveAll();
        trigger_container_refresh = true;
        await ResetItems();
        snack_bar.Add($"Item has been moved to trash and will be deleted on closing.", Severity.Info, configure: config =>
        {
            config.Action = "Trash";
            config.ActionColor = Color.Primary;
            config.Onclick = (snackbar) =>
            {
                nav.NavigateTo("/mainview/trash", false);

                return Task.CompletedTask;
            };
        });
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Both lists are emptied first, so a locked vault shows nothing. A new flag is created for
    /// each item, so any earlier selection is lost; each flag's toggle re-renders so
    /// selection-dependent controls update.
    /// </summary>
    public async Task ResetItems()
    {
        is_item_selected.Clear();
        items.Clear();

        if (!Vault.IsLoaded)
            return;

        items = Vault.ViewItems(Folder);
        for (int i = 0; i < items.Count; i++)
        {
            is_item_selected.Add(new()
            {
                OnToggle = (v) =>
                {
                    InvokeAsync(StateHasChanged);
                }
            });
        }
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// If the item is missing, IndexOf gives -1 and the lookup throws; the lists are rebuilt
    /// synchronously and the lookup is tried once more, and that second attempt can still throw.
    /// </summary>
    private BoolContainer GetContainerFromItem(VaultItemDescription item)
    {
        try
        {
            return is_item_selected[items.IndexOf(item)];
        }
        catch (Exception)
        {
            ResetItems().Wait();
            return is_item_selected[items.IndexOf(item)];
        }

    }

    /// <summary>
    /// Inverse of GetContainerFromItem, relying on the same shared index.
    /// </summary>
    private VaultItemDescription GetItemFromContainer(BoolContainer container)
    {
        return items[is_item_selected.IndexOf(container)];
    }

    /// <summary>
    /// Saves the renamed tree and reloads the current folder.
    /// </summary>
    private async Task OnRename()
    {
        Vault.UpdateFileSystem();
        ad.State.SaveAll();
        await NavigateTo(Folder);
    }

    /// <summary>
    /// Cut and Delete are always offered. Rename appears only when the click came from an expansion
    /// panel rather than a compact row.
    /// </summary>
    private async Task HandleVaultItemRightClick(MouseEventArgs args, VaultItemDescription target, object element)
    {
        var items = new ContextMenuContent();

        var panel = element as VaultExpansionPanel;
        var row = element as VaultRowCompact;

        if (panel is null && row is null)
            throw new();

        items.Add(new ContextMenuItem()
        {
            Text = "Cut",
            Action = () =>
            {
                vc.Cut(target, Vault);
                NavigateTo(Folder);
            }
        });

        items.Add(new ContextMenuItem()
        {
            Text = "Delete",
            Action = () =>
            {
                DeleteItem(target);
            }
        });

        if (panel is not null)
        {
            items.Add(new ContextMenuItem()
            {
                Text = "Rename",
                Action = () =>
                {
                    panel?.EditName();
                }
            });
        }

        if (items.Any())
            await cms.Show(args, items);
    }

    /// <summary>
    /// In compact view a row click on a folder opens it as the folder buttons do, so component
    /// references and selection lists are rebuilt for it.
    /// </summary>
    private async Task RowClick(TableRowClickEventArgs<VaultDropItem> row)
    {
        // Clicks on item rows fall through without action here.
        if (row.Item.IsFolder)
        {
            await NavigateTo(row.Item.Folder.Item2);
        }
    }
}
