/*
 * Renders the detail panel for one vault item: a description editor, a table of its data points
 * (split into an optional left column with images and a right column), password action buttons, a
 * hint editor and a recovery methods editor. The child cell components own no logic of their own;
 * they get delegates from here for copying, formatting, hiding, clearing and editing, so every
 * change to the item goes through this component and reaches storage by Vault.UpdateItem followed
 * by a save. Show or hide state for each data point lives in is_hidden, seeded in OnInitialized
 * and read on every render. Setting a password runs from the expandable form through
 * TrySetPassword, and RemovePassword undoes that work, including any keychain entry.
 */
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Microsoft.AspNetCore.Components.Web;
using System.Text;
using TextCopy;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems;
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using System.Reflection.Metadata.Ecma335;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using System.Security.Cryptography;
using dotnetstandard_bip39;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;

namespace Renbelia.Allatec.Vault.Shared.Vault
{
    /// <summary>
    /// Parent components must supply Refresh, Item and Vault. Refresh is called after changes that
    /// the parent must redraw, such as saving or locking the item.
    /// </summary>
    public class VaultItemInfo : ComponentBase
    {
        [Parameter, EditorRequired]
        public required System.Action Refresh
        { get; set; }

        [Parameter, EditorRequired]
        public required VaultItem Item
        { get; set; }

        [Parameter, EditorRequired]
        public required VaultProfile Vault
        { get; set; }

        /// <summary>
        /// Sequence numbers are written by hand. Blazor's diffing matches frames by these numbers,
        /// so each number must stay fixed for its position in the source and must not depend on
        /// runtime values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "max-width: 100%;");
            // Stopping propagation of context menu and drag events keeps clicks and drags inside
            // this panel from reaching handlers on the elements that contain it.
            builder.AddEventStopPropagationAttribute(2, "oncontextmenu", true);
            builder.AddEventStopPropagationAttribute(3, "ondrag", true);
            builder.AddEventStopPropagationAttribute(4, "ondragstart", true);
            builder.AddEventStopPropagationAttribute(5, "ondragenter", true);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "Style", "margin: 10px;");
            builder.OpenComponent<DescriptionEditor>(8);
            builder.AddAttribute(9, "Item", Item);
            builder.AddAttribute(10, "Vault", Vault);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudStack>(11);
            builder.AddAttribute(12, "Row", true);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)BuildDisplayColumns);
            builder.CloseComponent();

            builder.OpenComponent<MudCardActions>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)BuildPasswordActions);
            builder.CloseComponent();

            builder.OpenComponent<HintEditor>(16);
            builder.AddAttribute(17, "Item", Item);
            // The captured reference is assigned only after the first render. The Password Hint
            // button dereferences hint_editor, so it relies on that render having already
            // happened.
            builder.AddComponentReferenceCapture(18, value => hint_editor = (HintEditor)value);
            builder.CloseComponent();

            builder.OpenComponent<RecoveryMethodsEditor>(19);
            builder.AddAttribute(20, "Vault", Vault);
            builder.AddAttribute(21, "Item", Item);
            // The recovery editor calls this back when it changes, and the parent then re-renders
            // so the label on the recovery button ("Add" or "Edit") stays current.
            builder.AddAttribute(22, "OnStateHasChanged",
                EventCallback.Factory.Create(this, () => InvokeAsync(StateHasChanged)));
            builder.AddComponentReferenceCapture(23, value => recovery_methods_editor = (RecoveryMethodsEditor)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The left column appears only when the item has left display items for the current online
        /// setting. Each of those items gets a centered image and then a table. The right column is
        /// always drawn, and its table always shows a header.
        /// </summary>
        private void BuildDisplayColumns(RenderTreeBuilder builder)
        {
            // GetLeftDisplayItems is called three times with the same argument. The emptiness test
            // here, the image loop and the table all rely on it returning the same set each time
            // within one render.
            if (Item.GetLeftDisplayItems(app_data.State.Settings.AllowOnlineActivity).Any())
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "style", "width: 60%;");

                foreach (var pair in Item.GetLeftDisplayItems(app_data.State.Settings.AllowOnlineActivity))
                {
                    // Reusing sequence 2 on every pass through the loop is normal. Blazor tells
                    // the repeated divs apart by their position within the sequence.
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "style", "display: flex; justify-content: center;");
                    AddVidComponent<VidImage>(builder, 4, pair);
                    builder.CloseElement();
                }

                BuildItemTable(
                    builder,
                    5,
                    Item.GetLeftDisplayItems(app_data.State.Settings.AllowOnlineActivity),
                    () => !IsLeftHeaderHidden());

                builder.CloseElement();
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "width: 100%");
            BuildItemTable(
                builder,
                8,
                Item.GetRightDisplayItems(app_data.State.Settings.AllowOnlineActivity),
                () => true);
            builder.CloseElement();
        }

        /// <summary>
        /// Builds a dense, borderless MudTable with three columns: field, value and actions. The
        /// show_header delegate is checked each time the header renders, not once, so the header
        /// follows the current settings.
        /// </summary>
        private void BuildItemTable(
            RenderTreeBuilder builder,
            int sequence,
            IEnumerable<KeyValuePair<string, VaultItemData>> items,
            Func<bool> show_header)
        {
            builder.OpenComponent<MudTable<KeyValuePair<string, VaultItemData>>>(sequence);
            builder.AddAttribute(1, "Items", items);
            builder.AddAttribute(2, "Dense", true);
            builder.AddAttribute(3, "Bordered", false);
            builder.AddAttribute(4, "Elevation", 0);
            builder.AddAttribute(5, "HeaderContent", (RenderFragment)(header =>
            {
                // When the delegate returns false, the header fragment renders nothing and the
                // table shows only its rows.
                if (!show_header())
                {
                    return;
                }

                header.OpenComponent<MudTh>(0);
                header.AddAttribute(1, "ChildContent", (RenderFragment)(th => th.AddContent(0, "Field")));
                header.CloseComponent();
                header.OpenComponent<MudTh>(2);
                header.AddAttribute(3, "ChildContent", (RenderFragment)(th => th.AddContent(0, "Value")));
                header.CloseComponent();
                // The third header cell has no text because it sits above the action column.
                header.OpenComponent<MudTh>(4);
                header.CloseComponent();
            }));
            builder.AddAttribute(6, "RowTemplate",
                (RenderFragment<KeyValuePair<string, VaultItemData>>)(context => row =>
                {
                    AddVidCell<VidField>(row, 0, "Field", context);
                    AddVidCell<VidValue>(row, 1, "Value", context);
                    AddVidCell<VidActions>(row, 2, "", context);
                }));
            builder.CloseComponent();
        }

        private void AddVidCell<TComponent>(
            RenderTreeBuilder builder,
            int sequence,
            string label,
            KeyValuePair<string, VaultItemData> context)
            where TComponent : IComponent
        {
            builder.OpenComponent<MudTd>(sequence);
            builder.AddAttribute(1, "DataLabel", label);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell => AddVidComponent<TComponent>(cell, 0, context)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Passes the same set of parameters to VidImage, VidField, VidValue and VidActions, so
        /// each of them can be swapped into any cell. These parameters include the item, its
        /// settings data point, and delegates that point back to this component's methods.
        /// </summary>
        private void AddVidComponent<TComponent>(
            RenderTreeBuilder builder,
            int sequence,
            KeyValuePair<string, VaultItemData> context)
            where TComponent : IComponent
        {
            builder.OpenComponent<TComponent>(sequence);
            builder.AddAttribute(1, "context", context);
            builder.AddAttribute(2, "Item", Item);
            builder.AddAttribute(3, "CopyText", (Func<string, Task>)CopyText);
            builder.AddAttribute(4, "GetDataText", (Func<VaultItemData, bool, string>)GetDataText);
            builder.AddAttribute(5, "IsHidden", (Func<VaultItemData, bool>)IsHidden);
            builder.AddAttribute(6, "ToggleHidden", (Action<VaultItemData>)ToggleHidden);
            builder.AddAttribute(7, "ClearDataPoint", (Func<VaultItemData, Task>)ClearDataPoint);
            builder.AddAttribute(8, "Settings", Item.GetSettingsData());
            builder.AddAttribute(9, "SaveChanges", (Action)SaveChanges);
            builder.AddAttribute(10, "SetName", (Action<string>)SetName);
            builder.AddAttribute(11, "SetDescription", (Action<string>)SetDescription);
            builder.AddAttribute(12, "SetPreview", (Action<string>)SetPreview);
            builder.CloseComponent();
        }

        /// <summary>
        /// With a password set, this shows four buttons: recovery methods, remove password, lock
        /// and password hint. Without one, it shows Set Password and a hidden form. The early
        /// return keeps the two sets of buttons from rendering together.
        /// </summary>
        private void BuildPasswordActions(RenderTreeBuilder builder)
        {
            if (Item.Description!.HasPassword)
            {
                builder.OpenComponent<MudButton>(0);
                builder.AddAttribute(1, "Color", Color.Success);
                builder.AddAttribute(2, "StartIcon", Icons.Material.Filled.Add);
                builder.AddAttribute(3, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => recovery_methods_editor.Toggle()));
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0,
                    Item.Description.Unlocks.Count == 0 ? "Add Recovery Methods" : "Edit Recovery Methods")));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(5);
                builder.AddAttribute(6, "Color", Color.Warning);
                builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemovePassword));
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Remove Password")));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(9);
                builder.AddAttribute(10, "Color", Color.Info);
                builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UnloadItem));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Lock")));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(13);
                builder.AddAttribute(14, "Color", Color.Info);
                builder.AddAttribute(15, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => hint_editor.Open()));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Password Hint")));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudButton>(20);
            builder.AddAttribute(21, "Color", Color.Success);
            builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSetPasswordDiv));
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Set Password")));
            builder.CloseComponent();

            // The form collapses to 1px when closed and grows to 250px when open. set_password_div
            // is captured only in this branch, so ToggleSetPasswordDiv and CloseSetPasswordDiv
            // only work while the item has no password.
            builder.OpenComponent<ExpandDiv>(24);
            builder.AddAttribute(25, "ClosedHeight", "1px");
            builder.AddAttribute(26, "OpenHeight", "250px");
            builder.AddAttribute(27, "ClosedWidth", "100%");
            builder.AddAttribute(28, "OpenWidth", "100%");
            builder.AddAttribute(29, "ChildContent", (RenderFragment)BuildSetPasswordForm);
            builder.AddComponentReferenceCapture(30, value => set_password_div = (ExpandDiv)value);
            builder.CloseComponent();
        }

        private void BuildSetPasswordForm(RenderTreeBuilder builder)
        {
            AddTextField(builder, 0, "Password", set_password, value => set_password = value);
            AddTextField(builder, 1, "Confirm Password", confirm_password, value => confirm_password = value);
            AddTextField(builder, 2, "Password Hint", set_password_hint, value => set_password_hint = value);

            builder.OpenComponent<MudButton>(3);
            builder.AddAttribute(4, "Color", Color.Info);
            builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateRandomPassword));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Generate Password")));
            builder.CloseComponent();

            builder.OpenComponent<MudCardActions>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildSetPasswordButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds one way. The field shows the given value, and each edit calls set_value to write
        /// back to this component's field. The EventCallback then re-renders the component so the
        /// new value flows back in.
        /// </summary>
        private void AddTextField(
            RenderTreeBuilder builder,
            int sequence,
            string label,
            string value,
            Action<string> set_value)
        {
            builder.OpenComponent<MudTextField<string>>(sequence);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Text", value);
            builder.AddAttribute(3, "TextChanged", EventCallback.Factory.Create<string>(this, set_value));
            builder.CloseComponent();
        }

        private void BuildSetPasswordButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseSetPasswordDiv));
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudSpacer>(3);
            builder.CloseComponent();

            builder.OpenComponent<MudTooltip>(4);
            builder.AddAttribute(5, "Text", "Save the password on the keychain.");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudCheckBox<bool>>(0);
                tooltip.AddAttribute(1, "Style", "margin-right: 10px;");
                // Defaults to true from the field initializer. When checked, TrySetPassword also
                // stores the password as a keychain entry.
                tooltip.AddAttribute(2, "Value", save_password_on_keychain);
                tooltip.AddAttribute(3, "ValueChanged",
                    EventCallback.Factory.Create<bool>(this, value => save_password_on_keychain = value));
                tooltip.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Keep on Keychain")));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(7);
            builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TrySetPassword));
            builder.AddAttribute(9, "Color", Color.Primary);
            builder.AddAttribute(10, "Variant", Variant.Filled);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Seeds is_hidden from each data point's HideByDefault flag. Dictionary.Add throws if the
        /// same VaultItemData instance appears twice in Item.Values. Data points added after this
        /// point have no entry and are treated as visible.
        /// </summary>
        protected override void OnInitialized()
        {
            foreach (var item in Item.Values)
            {
                is_hidden.Add(item.Value, item.Value.HasFlag(VaultItemDataFlags.HideByDefault));
            }

            base.OnInitialized();
        }

        /// <summary>
        /// A data point without an entry counts as not hidden, so GetDataText shows its real text.
        /// </summary>
        private bool IsHidden(VaultItemData vid)
        {
            return is_hidden.ContainsKey(vid) && is_hidden[vid];
        }

        /// <summary>
        /// A data point without an entry cannot be hidden. For such a point the call only triggers
        /// a re-render.
        /// </summary>
        private void ToggleHidden(VaultItemData vid)
        {
            if (is_hidden.ContainsKey(vid))
            {
                is_hidden[vid] = !is_hidden[vid];
            }
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Writes the text to the system clipboard through TextCopy. It then re-renders and shows a
        /// success snackbar.
        /// </summary>
        private async Task CopyText(string text)
        {
            var clipboard = new Clipboard();
            await clipboard.SetTextAsync(text);
            await InvokeAsync(StateHasChanged);

            snack_bar.Add(
                "Value copied to clipboard.",
                Severity.Success);
        }

        private RecoveryMethodsEditor recovery_methods_editor;
        /// <summary>
        /// GetFlag returns the AllowClear flag's entries. Entry 3 is the dialog message, entry 2 is
        /// the dialog title, and entry 1 is the value written to Data when the user confirms. On
        /// cancel the item is left unchanged and nothing is saved.
        /// </summary>
        private async Task ClearDataPoint(VaultItemData vid)
        {
            var flags = vid.GetFlag(VaultItemDataFlags.AllowClear);
            var parameters = new DialogParameters
            { ["Message"] = flags[3] };

            var confirmation = await dialog_service.Show<ClearVaultItemData_Dialog>(
                    flags[2], parameters).Result;

            if (!confirmation.Canceled)
            {
                vid.Data = flags[1];
                // The item is pushed into the vault before Save so that the updated data point is
                // what gets written.
                Vault.UpdateItem(Item);
                Vault.Save();
            }
        }


        /// <summary>
        /// This setter and the two below only change the description in memory. They persist only
        /// when a child calls SaveChanges.
        /// </summary>
        private void SetName(string name)
        {
            Item.Description!.Name = name;
        }

        private void SetPreview(string preview)
        {
            Item.Description!.Preview = preview;
        }

        private void SetDescription(string description)
        {
            Item.Description!.TextDescription = description;
        }

        /// <summary>
        /// Writes the item into the vault, saves all application state, re-renders this panel and
        /// then asks the parent to refresh. The parent needs this because values such as name or
        /// preview may appear outside this panel.
        /// </summary>
        private void SaveChanges()
        {
            this.Vault.UpdateItem(Item);
            app_data.State.SaveAll();
            InvokeAsync(StateHasChanged);
            Refresh();
        }

        /// <summary>
        /// Produces one dot per character, padded to a minimum of 20. For example, "abc" gives 3
        /// dots padded to 20, while a 25-character value gives 25 dots. Null, empty or
        /// whitespace-only input gives an empty string, so the mask shows nothing.
        /// </summary>
        private static string GetPasswordDots(string original)
        {
            if (String.IsNullOrWhiteSpace(original))
            {
                return "";
            }

            StringBuilder each_dot = new();
            foreach (var s in original)
            {
                each_dot.Append('•');
            }

            return each_dot.ToString().PadRight(20, '•');
        }

        /// <summary>
        /// Applies the display conversions in a fixed order: byte-size formatting, then BIP-39
        /// mnemonic, then UTC to local time, and finally masking. Because masking comes last, the
        /// dots match the length of the converted text, not the raw data. force_visible skips only
        /// the masking step.
        /// </summary>
        private string GetDataText(
            VaultItemData vid,
            bool force_visible)
        {
            string? ret = vid.Data?.ToString();

            if (ret == null)
            {
                return "<null>";
            }

            if (vid.HasFlag(VaultItemDataFlags.ShowAsByteSize))
            {
                long storage;
                // If parsing fails, storage stays 0, so text that is not a number shows as a zero
                // size.
                long.TryParse(ret, out storage);
                ret = storage.GetBytesReadable();
            }

            if (vid.HasFlag(VaultItemDataFlags.ShowAsMnemonic(VaultItemDataFlags.MnemonicFormat.bip_39_FLAG)))
            {
                // Entry 1 of the mnemonic flag names the format. Only bip_39_FLAG leads to
                // conversion; the stored text is passed as entropy and turned into English BIP-39
                // words.
                if (Enum.Parse<VaultItemDataFlags.MnemonicFormat>(
                        vid.GetFlag(VaultItemDataFlags.ShowAsMnemonic(VaultItemDataFlags.MnemonicFormat.bip_39_FLAG))![1])
                    == VaultItemDataFlags.MnemonicFormat.bip_39_FLAG)
                {
                    BIP39 bip39 = new BIP39();
                    ret = bip39.EntropyToMnemonic(ret, BIP39Wordlist.English); 
                }
            }

            if (vid.HasFlag(VaultItemDataFlags.ConvertFromUtc))
            {
                // DateTime.Parse throws on text that is not a date. ToLocalTime treats a parsed
                // value of unspecified kind as UTC, so the result shows in the machine's local
                // time zone.
                DateTime time = DateTime.Parse(ret);
                time = time.ToLocalTime();
                ret = time.ToString();
            }

            if (IsHidden(vid) && !force_visible)
            {
                ret = GetPasswordDots(ret);
            }

            return ret;
        }

        /// <summary>
        /// Returns false (header shown) when the item has no settings data point. The left header
        /// is hidden only when the settings flag HideLeftHeaderIfOnline is set and online activity
        /// is allowed.
        /// </summary>
        private bool IsLeftHeaderHidden()
        {
            var settings_vid = Item.GetSettingsData();
            if (settings_vid == null)
            {
                return false;
            }

            return settings_vid.HasFlag(VaultItemDataFlags.HideLeftHeaderIfOnline) &&
                   app_data.State.Settings.AllowOnlineActivity;
        }

        /// <summary>
        /// Keyed by the VaultItemData instances taken from Item.Values at initialization. The value
        /// true means the data point is currently masked.
        /// </summary>
        private Dictionary<VaultItemData, bool> is_hidden = new();

        private ExpandDiv set_password_div;
        private HintEditor hint_editor;
        /// <summary>
        /// These three fields back the set-password form. The toggle and close methods reset them
        /// each time so that old input does not carry over.
        /// </summary>
        private string set_password;
        private string confirm_password;
        private string set_password_hint;
        private bool save_password_on_keychain = true;

        /// <summary>
        /// Clears the form before toggling, so opening the form always starts empty. The hint is
        /// reset to null, not to an empty string.
        /// </summary>
        private async Task ToggleSetPasswordDiv()
        { 
            set_password = "";
            confirm_password = "";
            set_password_hint = null;
            await set_password_div.Toggle();
        }

        private async Task CloseSetPasswordDiv()
        {
            set_password = "";
            confirm_password = "";
            set_password_hint = null;
            await set_password_div.Close();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: both fields must be non-empty, they
        /// must match, and the password must have at least 12 characters. For example,
        /// "abcdefghijk" (11 characters) entered in both fields passes the first two checks and is
        /// rejected by the third.
        /// </summary>
        private async Task TrySetPassword()
        {
            if (String.IsNullOrEmpty(set_password) ||
                String.IsNullOrEmpty(confirm_password))
            {
                snack_bar.Add(
                "Both password fields must be filled out.",
                Severity.Error);
                return;
            }

            if (set_password != confirm_password)
            {
                snack_bar.Add(
                "Given passwords do not match.",
                Severity.Error);
                return;
            }

            if (set_password.Length < 12)
            {
                snack_bar.Add(
                "Password must have a minimum length of 12 digits.",
                Severity.Error);
                return;
            }

            // Updates the existing password unlock entry in place. The hint is stored alongside
            // it, and it may be null if the user left the field untouched.
            Item.Description!.Unlocks[VaultItemUnlock.VaultItemUnlockType.password]
                .UpdatePassword(Item, set_password);
            Item.Description!.PasswordHint = set_password_hint;

            if (save_password_on_keychain)
            {
                // Registers the password in the keychain under the active vault. The returned
                // description's Id links the new KeyChainUnlock to that keychain entry.
                VaultItemDescription keychain_item = app_data.State.KeyChain.AddKey(
                    new NewKeyChainUnlockArgs
                    { Name = "Vault Item Unlock", Password = set_password }, 
                    this.Vault);

                KeyChainUnlock kcu =
                    new()
                    {
                        KeyChainId = keychain_item.Id,
                        PasswordEntry = set_password
                    };

                // Any earlier KeyChainUnlock is removed first so the item holds only one of that
                // type. Update(Item) is then called so the unlock list reflects the added entry.
                if (Item!.Description!.Unlocks.ContainsType(
                    typeof(KeyChainUnlock)))
                {
                    Item.Description.Unlocks.RemoveType(
                    typeof(KeyChainUnlock));
                }

                Item.Description!.Unlocks.Add(kcu);
                Item.Description.Unlocks.Update(Item);
            }

            // Saving happens only after all unlock changes, so a single SaveAll stores the
            // password, hint and keychain link together.
            Vault.UpdateItem(Item);
            app_data.State.SaveAll();

            snack_bar.Add(
                "Added password to vault item.",
                Severity.Success);

            await InvokeAsync(StateHasChanged);
            // Closing last clears the password fields, so the plain text does not stay in this
            // component after a successful save.
            await CloseSetPasswordDiv();
        }

        /// <summary>
        /// Clears the password unlock and the hint. If a keychain unlock exists, it also deletes
        /// the linked keychain key and the unlock itself, then saves. It also cancels the hint
        /// editor so that editor is not left open after its hint has been removed.
        /// </summary>
        private async Task RemovePassword()
        {
            Item!.Description!.Unlocks[VaultItemUnlock.VaultItemUnlockType.password]
                .UpdatePassword(Item, null);
            // The hint goes with the password; the description stays.
            Item.Description.PasswordHint = null;


            if (Item.Description.Unlocks.ContainsType(
                    typeof(KeyChainUnlock)))
            {
                var kcu = Item.Description.Unlocks.Get<KeyChainUnlock>();

                app_data.State.KeyChain.RemoveKey(kcu.KeyChainId);
                Item.Description.Unlocks.Remove(kcu);
            }

            Vault.UpdateItem(Item);
            app_data.State.SaveAll();

            snack_bar.Add(
                "Removed password from vault item.",
                Severity.Success);

            hint_editor?.Cancel();

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Unloads the item from the active vault and asks the parent to refresh. This is what the
        /// Lock button triggers.
        /// </summary>
        private void UnloadItem()
        {
            app_data.State.Vaults.Active!.UnloadItem(Item.Description!);
            Refresh();
        }

        /// <summary>
        /// Draws 20 characters, each chosen uniformly from the population string by the
        /// cryptographic RandomNumberGenerator, whose upper bound is exclusive. The password fills
        /// both fields, so it passes the match check and the 12-character minimum in
        /// TrySetPassword. No explicit re-render is needed, because the button's EventCallback
        /// re-renders this component.
        /// </summary>
        private void GenerateRandomPassword()
        {
            string population = "1234567890-=!@#$%^&*()_+qwertyuiop[]asdfghjkl;'zxcvbnm,./QWERTYUIOP{}ASDFGHJKL:\"ZXCVBNM<>?|\\";
            StringBuilder pw = new();

            for (int q = 0; q < 20; q++)
            {
                pw.Append(population[RandomNumberGenerator.GetInt32(population.Length)]);
            }

            set_password = pw.ToString();
            confirm_password = set_password;
        }


        /// <summary>
        /// The three injected services provide dialogs, snackbar messages, and the application
        /// state that holds settings, vaults and the keychain.
        /// </summary>
        [Inject]
        private IDialogService dialog_service
        { get; set; }

        [Inject]
        private ISnackbar snack_bar
        { get; set; }

        [Inject]
        private AppData app_data
        { get; set; }
    }
}
