/*
 * A Blazor component for choosing an item's title, either from preset options or as free text. It
 * builds its render tree by hand. In select mode it shows a MudSelect whose options come from
 * NewVaultItemArgs.TitleOptions(PublicId, Type), plus a caption with the current Value. Its
 * adornment switches to a TextEntryPlus box, and that box's adornment switches back. Both picking
 * an option and typing route through the Value setter, which raises ValueChanged. That callback
 * stays off until the first render ends, when a null Value is replaced by the first option.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Vault;

public class VaultItemTitleSelect : ComponentBase
{
    private const string EditIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>";

    [Parameter, EditorRequired]
    public required string PublicId { get; set; }
    [Parameter, EditorRequired]
    public required VaultItemType? Type { get; set; }

    [Parameter]
    public string? Label { get; set; }

    private string? value;

    [Parameter]
    public string? Value
    {
        get
        {
            return value;
        }
        set
        {
            // Assigning an unchanged title returns here, so the parent gets no redundant
            // ValueChanged call.
            if (value == this.value)
            {
                return;
            }
            this.value = value;
            // Stays true until the first OnAfterRender, so values the parent pushes in during
            // setup are not echoed back to it. The callback is fired without awaiting it.
            if (!disable_callback)
            {
                ValueChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    private NewVaultItemArgs.TitlePreviewType preview_type_backing;

    private NewVaultItemArgs.TitlePreviewType PreviewType
    {
        get => preview_type_backing;
        set
        {
            preview_type_backing = value;
            // Looks up the title string for the chosen key and stores it through Value, so a
            // selection also notifies the parent. Type! relies on the select being rendered only
            // when Type has a value.
            Value = NewVaultItemArgs.TitleOptions(PublicId, Type!.Value)[value];
        }
    }

    private string? value_key;

    bool disable_callback = true;
    protected override void OnAfterRender(bool firstRender)
    {
        if (!firstRender)
        {
            return;
        }

        if (Value is null)
        {
            if (Type.HasValue)
            {

                var first = NewVaultItemArgs.TitleOptions(PublicId, Type.Value).FirstOrDefault();
                // The select reference was captured during this first render, so it is set here.
                // Its text and value are written directly because the select is not rendered again
                // before the user sees it.
                select.Text = "Default";
                select.Value = NewVaultItemArgs.TitlePreviewType.Default;
                // The parent is told of the default title, so its next render hands it back
                // rather than an empty one.
                value = first.Value;
                ValueChanged.InvokeAsync(value);
                // Requests a re-render so the caption shows the new default title.
                InvokeAsync(StateHasChanged);
            }
        }

        disable_callback = false;
    }

    bool edit_mode = false;
    /// <summary>
    /// Filled by the reference capture in select mode and stays null until that mode has rendered
    /// once.
    /// </summary>
    MudSelect<NewVaultItemArgs.TitlePreviewType> select;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no Type there are no options to list, so the component always falls back to the
        // text box.
        if (!edit_mode && Type.HasValue)
        {
            builder.OpenComponent<MudSelect<NewVaultItemArgs.TitlePreviewType>>(0);
            builder.AddAttribute(1, "Label", Label);
            builder.AddAttribute(2, "Adornment", Adornment.End);
            builder.AddAttribute(3, "AdornmentIcon", EditIcon);
            builder.AddAttribute(4, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => edit_mode = true));
            builder.AddAttribute(5, "Disabled", Disabled);
            builder.AddAttribute(6, "Value", PreviewType);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<NewVaultItemArgs.TitlePreviewType>(this, selected => PreviewType = selected));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var option in NewVaultItemArgs.TitleOptions(PublicId, Type.Value))
                {
                    // Copied to a local so each item's label fragment uses its own key.
                    var key = option.Key;
                    items.OpenComponent<MudSelectItem<NewVaultItemArgs.TitlePreviewType>>(9);
                    items.AddAttribute(10, "Value", key);
                    items.AddAttribute(11, "ChildContent", (RenderFragment)(item => item.AddContent(12, NewVaultItemArgs.TitlePreviewTypeToString(key))));
                    items.CloseComponent();
                }
            }));
            builder.AddComponentReferenceCapture(13, reference => select = (MudSelect<NewVaultItemArgs.TitlePreviewType>)reference);
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\r\n    ");
            builder.OpenComponent<MudText>(15);
            builder.AddAttribute(16, "Typo", Typo.caption);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, Value)));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<TextEntryPlus<string>>(19);
        builder.AddAttribute(20, "Label", Label);
        builder.AddAttribute(21, "Adornment", Adornment.End);
        builder.AddAttribute(22, "AdornmentIcon", EditIcon);
        // Returns to select mode. Any typed text stays in Value until another option is picked.
        builder.AddAttribute(23, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => edit_mode = false));
        builder.AddAttribute(24, "AdornmentColor", Color.Primary);
        builder.AddAttribute(25, "Disabled", Disabled);
        builder.AddAttribute(26, "Text", Value);
        // Typed text goes through the Value setter, so each change reaches the parent.
        builder.AddAttribute(27, "TextChanged", EventCallback.Factory.Create<string>(this, text => Value = text));
        builder.CloseComponent();
    }

}
