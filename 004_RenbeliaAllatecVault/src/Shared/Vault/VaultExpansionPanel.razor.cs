/*
 * Shows one vault item as a MudBlazor expansion panel, with its render tree built by hand. The
 * title row has a selection checkbox, a lock-status icon, the name and preview (or text fields for
 * editing them) and a delete button. The body shows the decrypted item once the profile has loaded
 * it, and otherwise a password entry with recovery options. Deleting goes through a
 * DeleteConfirmation dialog before the parent's callback is raised. Renaming starts with the
 * public EditName and is saved by ConfirmEditName. Unlocking runs through LoadItem or
 * HandleRecovery, and both re-render afterwards.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Services;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;


namespace Renbelia.Allatec.Vault.Shared.Vault
{
    /// <summary>
    /// Every render reads Item and Profile afresh; the only local state is the edit-mode draft
    /// fields and two captured component references.
    /// </summary>
    public class VaultExpansionPanel : ComponentBase
    {
        // Declarations
        [Inject] private VaultClipboard vc { get; set; }
        [Inject] private IDialogService dialog_service { get; set; }
        [Inject] private AppData app_data { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] private ISnackbar snack_bar { get; set; }
        /// <summary>
        /// Set by a reference capture in both render branches, and sent with Item in
        /// OnDeleteItemRequest so the parent can tell which panel the request came from.
        /// </summary>
        private MudBlazor.MudExpansionPanel expansion_panel;
        /// <summary>
        /// Captured only when Profile contains Item. The delete button that calls DeleteIconButton
        /// is rendered only in that same branch.
        /// </summary>
        DeleteConfirmation delete_confirmation_dialogue;

        /// <summary>
        /// Backing flag for _IsEditMode; write through the property so the drafts are kept in step.
        /// </summary>
        private bool is_edit_mode_backing = false;
        /// <summary>
        /// Draft values are non-null only while editing. Text fields write here, and Item changes
        /// only when ConfirmEditName runs.
        /// </summary>
        private string edit_text_name = null;
        private string edit_text_preview = null;

        [Parameter, EditorRequired] public VaultItemDescription Item { get; set; }
        /// <summary>
        /// Raised only after the user confirms in the DeleteConfirmation dialog, never straight
        /// from the button click.
        /// </summary>
        [Parameter, EditorRequired] public EventCallback<Tuple<MudExpansionPanel, VaultItemDescription>> OnDeleteItemRequest { get; set; }
        /// <summary>
        /// A shared reference object, so the checkbox writes the parent's selection state directly
        /// instead of raising an event.
        /// </summary>
        [Parameter, EditorRequired] public BoolContainer Checked { get; set; }
        [Parameter, EditorRequired] public EventCallback OnUnlock { get; set; }
        /// <summary>
        /// A plain Action, called synchronously after a recovery attempt, whether or not it
        /// succeeded.
        /// </summary>
        [Parameter, EditorRequired] public Action Refresh { get; set; }
        [Parameter] public EventCallback OnRename { get; set; }
        [Parameter, EditorRequired] public VaultProfile Profile { get; set; }

        /// <summary>
        ///   If set to true, then the component is in an editing state
        ///   and the Name and preview are display in a text box where they can
        ///   be edited.
        /// </summary>
        private bool _IsEditMode
        {
            get
            {
                return is_edit_mode_backing;
            }
            set
            {
                // Setting the current value again does nothing, so drafts already typed are not
                // overwritten by Item's values.
                if (value == is_edit_mode_backing)
                    return;

                is_edit_mode_backing = value;

                // Entering edit mode seeds the drafts from Item. Leaving clears them, so
                // cancelling throws away unsaved text.
                if (value)
                {
                    edit_text_name = Item.Name;
                    edit_text_preview = Item.Preview;
                }

                if (!value)
                {
                    edit_text_name = null;
                    edit_text_preview = null;
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // SVG inner markup strings passed as the MudIcon and MudIconButton Icon value.
            const string unlocked_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6h2c0-1.66 1.34-3 3-3s3 1.34 3 3v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm0 12H6V10h12v10zm-6-3c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2z\"/>";
            const string locked_icon = "<g fill=\"none\"><path d=\"M0 0h24v24H0V0z\"/><path d=\"M0 0h24v24H0V0z\" opacity=\".87\"/></g><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zM9 6c0-1.66 1.34-3 3-3s3 1.34 3 3v2H9V6zm9 14H6V10h12v10zm-6-3c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2z\"/>";
            const string confirm_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41L9 16.17z\"/>";
            const string cancel_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";
            const string delete_icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";

            // Each render calls this once, from one branch of the load check, so its sequence
            // numbers 14–21 are used only once per frame. The icon turns Dark while the clipboard
            // is cutting this item.
            void RenderStatusIcon(RenderTreeBuilder tooltip_builder, string tooltip, string icon)
            {
                tooltip_builder.OpenComponent<MudTooltip>(14);
                tooltip_builder.AddAttribute(15, "Text", tooltip);
                tooltip_builder.AddAttribute(16, "ChildContent", (RenderFragment)(icon_builder =>
                {
                    icon_builder.OpenComponent<MudIcon>(17);
                    icon_builder.AddAttribute(18, "Style", "margin-right:7px;");
                    icon_builder.AddAttribute(19, "Color", vc.IsCutting(Item) ? Color.Dark : Color.Primary);
                    icon_builder.AddAttribute(20, "Icon", icon);
                    icon_builder.AddAttribute(21, "Size", Size.Small);
                    icon_builder.CloseComponent();
                }));
                tooltip_builder.CloseComponent();
            }

            // Items the profile does not contain get only the fallback panel at the end of the
            // method.
            if (Profile.ContainsItem(Item))
            {
                // The dialog is rendered as a sibling ahead of the panel. Its OnConfirm forwards
                // the captured panel and Item to the parent.
                builder.OpenComponent<DeleteConfirmation>(0);
                builder.AddAttribute(1, "OnConfirm", EventCallback.Factory.Create(this,
                    () => OnDeleteItemRequest.InvokeAsync(new Tuple<MudExpansionPanel, VaultItemDescription>(expansion_panel, Item))));
                builder.AddComponentReferenceCapture(2, component => delete_confirmation_dialogue = (DeleteConfirmation)component);
                builder.CloseComponent();

                builder.OpenComponent<MudExpansionPanel>(3);
                builder.AddAttribute(4, "Dense", true);
                builder.AddAttribute(5, "TitleContent", (RenderFragment)(title =>
                {
                    title.OpenElement(6, "div");
                    title.AddAttribute(7, "class", "d-flex");

                    title.OpenElement(8, "span");
                    title.AddAttribute(9, "style", "display: flex;");

                    title.OpenComponent<MudCheckBox<bool>>(10);
                    title.AddAttribute(11, "Dense", true);
                    title.AddAttribute(12, "Value", Checked.Value);
                    // Writes the new checkbox value straight into the shared container, and the
                    // next render reads it back through Value.
                    title.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => Checked.Value = value)));
                    title.CloseComponent();

                    // Loaded items show the unlocked icon, with a tooltip that depends on
                    // HasPassword. Items not loaded show the locked icon.
                    if (Profile.IsItemLoaded(Item))
                    {
                        if (Item.HasPassword)
                            RenderStatusIcon(title, "Decrypted", unlocked_icon);
                        else
                            RenderStatusIcon(title, "No Additional Password", unlocked_icon);
                    }
                    else
                    {
                        RenderStatusIcon(title, "Encrypted", locked_icon);
                    }

                    title.OpenElement(38, "span");
                    title.AddAttribute(39, "style", "width: 100%; overflow: clip; flex-shrink: 1;");
                    if (_IsEditMode)
                    {
                        // Prevent-default and stop-propagation on drag, dragstart and click keep
                        // these interactions inside the fields from reaching the enclosing title
                        // content.
                        title.OpenElement(40, "div");
                        title.AddEventPreventDefaultAttribute(41, "ondrag", true);
                        title.AddEventStopPropagationAttribute(42, "ondrag", true);
                        title.AddEventPreventDefaultAttribute(43, "ondragstart", true);
                        title.AddEventStopPropagationAttribute(44, "ondragstart", true);
                        title.AddEventPreventDefaultAttribute(45, "onclick", true);
                        title.AddEventStopPropagationAttribute(46, "onclick", true);

                        title.OpenComponent<MudTextField<string>>(47);
                        title.AddAttribute(48, "Label", "Name");
                        title.AddAttribute(49, "Text", edit_text_name);
                        // Only the draft changes here. Item is written when the confirm button
                        // runs ConfirmEditName.
                        title.AddAttribute(50, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => edit_text_name = value)));
                        title.CloseComponent();

                        title.OpenComponent<MudTextField<string>>(52);
                        title.AddAttribute(53, "Label", "Preview");
                        title.AddAttribute(54, "Text", edit_text_preview);
                        title.AddAttribute(55, "TextChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => edit_text_preview = value)));
                        title.CloseComponent();

                        title.OpenComponent<MudIconButton>(57);
                        title.AddAttribute(58, "Icon", confirm_icon);
                        title.AddAttribute(59, "Size", Size.Small);
                        title.AddAttribute(60, "Color", Color.Primary);
                        title.AddAttribute(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmEditName));
                        title.CloseComponent();

                        title.OpenComponent<MudIconButton>(63);
                        title.AddAttribute(64, "Icon", cancel_icon);
                        title.AddAttribute(65, "Size", Size.Small);
                        title.AddAttribute(66, "Color", Color.Warning);
                        // Cancelling just leaves edit mode. The setter nulls the drafts and Item
                        // keeps its old name and preview.
                        title.AddAttribute(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => _IsEditMode = false)));
                        title.CloseComponent();

                        title.CloseElement();
                    }
                    else
                    {
                        // Outside edit mode the name is shown, then the preview in a monospace
                        // font. Both dim while the item is being cut.
                        title.OpenComponent<MudText>(68);
                        title.AddAttribute(69, "Color", vc.IsCutting(Item) ? Color.Dark : Color.Default);
                        title.AddAttribute(70, "ChildContent", (RenderFragment)(text => text.AddContent(71, Item.Name)));
                        title.CloseComponent();

                        title.OpenComponent<MudText>(73);
                        title.AddAttribute(74, "Color", vc.IsCutting(Item) ? Color.Dark : Color.Default);
                        title.AddAttribute(75, "Style", "font-family: OverpassMono;");
                        title.AddAttribute(76, "Typo", Typo.body2);
                        title.AddAttribute(77, "ChildContent", (RenderFragment)(text => text.AddContent(78, Item.Preview)));
                        title.CloseComponent();
                    }
                    title.CloseElement();
                    title.CloseElement();

                    title.OpenComponent<MudSpacer>(80);
                    title.CloseComponent();

                    title.OpenComponent<MudTooltip>(82);
                    title.AddAttribute(83, "Text", "Delete");
                    // The delete tooltip is positioned absolutely, 70px from the left.
                    title.AddAttribute(84, "Style", "position: absolute; left: 70px;");
                    title.AddAttribute(85, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudIconButton>(86);
                        tooltip.AddAttribute(87, "Icon", delete_icon);
                        // Opens the confirmation dialog only; no deletion happens in this
                        // component.
                        tooltip.AddAttribute(88, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => DeleteIconButton(Item))));
                        tooltip.AddAttribute(89, "Color", Color.Error);
                        tooltip.AddAttribute(90, "Size", Size.Small);
                        tooltip.CloseComponent();
                    }));
                    title.CloseComponent();

                    title.AddMarkupContent(91, "<div style=\"width:20px;\"></div>");
                    title.CloseElement();
                }));
                builder.AddAttribute(92, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(93, "div");
                    content.AddAttribute(94, "style", "width: 100%;");
                    // Right-clicks inside the body stop here and do not propagate to outer
                    // handlers.
                    content.AddEventStopPropagationAttribute(95, "oncontextmenu", true);
                    // A loaded item's body gets the result of Profile.GetItem for the password
                    // unlock type. Its Refresh runs RefreshUi without awaiting it.
                    if (Profile.IsItemLoaded(Item))
                    {
                        content.OpenComponent<VaultItemInfo>(96);
                        content.AddAttribute(97, "Item", Profile.GetItem(Item, VaultItemUnlock.VaultItemUnlockType.password));
                        content.AddAttribute(98, "Refresh", new Action(() => _ = RefreshUi()));
                        content.AddAttribute(99, "Vault", Profile);
                        content.CloseComponent();
                    }
                    else
                    {
                        // A locked item needs the password unlock entry. Its challenge and
                        // iteration level are passed together as one tuple.
                        var password_unlock = Item.Unlocks[VaultItemUnlock.VaultItemUnlockType.password];

                        content.OpenComponent<PasswordEntry>(100);
                        // The submitted password goes through InvokeAsync to LoadItem, so the load
                        // and its StateHasChanged run on the renderer's context.
                        content.AddAttribute(101, "OnValidPasswordSubmit", EventCallback.Factory.Create<string>(this, async (string p) =>
                        {
                            await InvokeAsync(async () => await LoadItem(Item, VaultItemUnlock.VaultItemUnlockType.password, p));
                        }));
                        content.AddAttribute(102, "Challenge", new Tuple<string, EncryptionIterationLevel>(password_unlock.Challenge, password_unlock.Iterations));
                        content.AddAttribute(103, "Hint", Item.PasswordHint);
                        content.AddAttribute(104, "RecoveryOptions", Item.Unlocks);
                        // The recovery event carries the unlock type in Item1 and the entered
                        // secret in Item2, and both go on to HandleRecovery.
                        content.AddAttribute(105, "OnRecovery", EventCallback.Factory.Create<Tuple<VaultItemUnlock.VaultItemUnlockType, string>>(this,
                            async (Tuple<VaultItemUnlock.VaultItemUnlockType, string> args) => await HandleRecovery(Item, args.Item1, args.Item2)));
                        content.CloseComponent();

                        // The text description appears only while the item is locked, and only if
                        // it is non-empty.
                        if (!string.IsNullOrEmpty(Item.TextDescription))
                        {
                            content.OpenComponent<MudText>(106);
                            content.AddAttribute(107, "Style", "margin: 10px;");
                            content.AddAttribute(108, "ChildContent", (RenderFragment)(text => text.AddContent(109, Item.TextDescription)));
                            content.CloseComponent();
                        }
                    }
                    content.CloseElement();
                }));
                builder.AddComponentReferenceCapture(110, component => expansion_panel = (MudExpansionPanel)component);
                builder.CloseComponent();
                return;
            }

            // Fallback when Profile does not contain Item: a panel with only an error text. The
            // panel reference is still captured.
            builder.OpenComponent<MudExpansionPanel>(111);
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(113);
                content.AddAttribute(114, "ChildContent", (RenderFragment)(text => text.AddContent(115, "Unexpected error")));
                content.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(116, component => expansion_panel = (MudExpansionPanel)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Called from outside the component. If edit mode is already on, it returns without
        /// re-rendering and the drafts stay as typed.
        /// </summary>
        public async Task EditName()
        {
            if (_IsEditMode)
                return;

            _IsEditMode = true;

            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Drafts must be copied into Item before edit mode is turned off, because the setter nulls
        /// both drafts. After that, the profile's item for the password unlock type is fetched and
        /// updated, and all state is saved.
        /// </summary>
        private async Task ConfirmEditName()
        {
           
            Item.Preview = edit_text_preview;
            Item.Name = edit_text_name;

            _IsEditMode = false;

            var tmp_item = Profile.GetItem(this.Item,
                                           VaultItemUnlock.VaultItemUnlockType.password);

          
            Profile.UpdateItem(tmp_item);
            app_data.State.SaveAll();

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        ///   Handles a request to unlock via a recovery method
        /// </summary>
        private async Task HandleRecovery(VaultItemDescription desc,
                                           VaultItemUnlock.VaultItemUnlockType unlock,
                                           string password)
        {
            // Passing loadToVault true asks the profile to load the recovered item as well as
            // return it. A null result means failure and shows an error snackbar.
            var recovered_item = Profile.GetItem(desc, unlock, password, loadToVault: true);
            if (recovered_item == null)
            {
                snack_bar.Add(message: "Error 8233: Failed to unlock item.",
                              severity: Severity.Error);
            }

            // Trigger refresh
            Refresh.Invoke();
            StateHasChanged();
        }

        private void DeleteIconButton(VaultItemDescription item)
        {
            // The dialog names the item by its preview, or by its name when the preview is null.
            // For example, Preview null and Name "Bank" shows "Bank". An empty, non-null preview
            // still wins over the name.
            delete_confirmation_dialogue.Show("Delete Vault Item", "The following item will be deleted:", item.Preview is not null ? item.Preview : item.Name);
        }

        private async Task LoadItem(VaultItemDescription item, VaultItemUnlock.VaultItemUnlockType unlock, string password)
        {
            // A null result from LoadFromVault counts as a failed unlock. Failure shows a snackbar
            // only, with no re-render.
            var recovered_item = Profile.LoadFromVault(item, unlock, password, loadToVault: true);
            if (recovered_item == null)
            {
                snack_bar.Add(message: "Failed to unlock vault item.",
                              severity: Severity.Normal);
            }
            else
            {
                snack_bar.Add(message: "Unlocked vault item.",
                              severity: Severity.Success);
                // On success the parent's OnUnlock is started without awaiting, and the panel
                // re-renders so IsItemLoaded now picks the decrypted body.
                _ = OnUnlock.InvokeAsync();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Sends StateHasChanged through InvokeAsync so callers outside the renderer's context can
        /// trigger a redraw, as VaultItemInfo's Refresh does.
        /// </summary>
        public async Task RefreshUi()
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
