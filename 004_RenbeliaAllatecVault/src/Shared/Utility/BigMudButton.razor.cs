/*
 * A square 100px button that shows an icon, optional child content and a text label, and lets the
 * user edit that label in place. Edit swaps the label for a text field with confirm and cancel
 * icon buttons. ConfirmEdit runs Validate, writes the draft into Text and passes it to OnTextEdit;
 * CancelEdit drops the draft. The _EditMode setter is the one place that copies Text into the
 * draft, clears it and sets trigger_focus. OnAfterRenderAsync reads trigger_focus to select the
 * field once it has rendered. While editing, the outer button's OnClick is held back.
 */
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public partial class BigMudButton : ComponentBase
{
    /// <summary>
    /// SVG path markup that is passed as Icon to the confirm and cancel icon buttons of the edit
    /// row.
    /// </summary>
    const string ConfirmIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41L9 16.17z\"/>";
    const string CancelIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm3.59-13L12 10.59 8.41 7 7 8.41 10.59 12 7 15.59 8.41 17 12 13.41 15.59 17 17 15.59 13.41 12 17 8.41z\"/>";

    bool edit_mode_backing;
    /// <summary>
    /// Setting the current value again does nothing, so a second Edit call neither resets the draft
    /// nor refocuses the field. Entering edit mode fills edit_text from Text, so Text "Main" opens
    /// a field showing "Main". Leaving edit mode sets edit_text to null, which is how CancelEdit
    /// throws away typing.
    /// </summary>
    bool _EditMode
    {
        get => edit_mode_backing;
        set
        {
            if (value == edit_mode_backing)
            {
                return;
            }

            if (value)
            {
                edit_text = Text;
            }
            else
            {
                edit_text = null;
            }

            if (value)
            {
                trigger_focus = true;
            }

            edit_mode_backing = value;
        }
    }
    /// <summary>
    /// In edit mode the icon shrinks from 4rem to 1.5rem, which leaves room in the fixed 100px box
    /// for the text field and both icon buttons.
    /// </summary>
    private string _IconStyle => _EditMode ? "font-size: 1.5rem; display: block;" : "font-size: 4rem; display: block;";

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }
    [Parameter]
    public EventCallback<MouseEventArgs> OnClick { get; set; }

    [Parameter]
    public string Icon { get; set; }
    [Parameter]
    public Color Color { get; set; }
    [Parameter]
    public Variant Variant { get; set; }
    [Parameter]
    public Typo Typo { get; set; }
    [Parameter]
    public string Text { get; set; }
    [Parameter]
    public EventCallback<string> OnTextEdit { get; set; }

    [Parameter]
    public int MaxTextLength { get; set; } = 50;

    /// <summary>
    /// Returns an error message to reject the draft, or null to accept it; ConfirmEdit acts on the
    /// result.
    /// </summary>
    [Parameter]
    public Func<string, string> Validate { get; set; }

    [Inject]
    ISnackbar snack_bar { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "Disabled", Disabled);
        builder.AddAttribute(2, "Variant", Variant);
        // Clicks go through HandleClick rather than straight to OnClick, so clicks inside the edit
        // row do not fire the button's action.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
        builder.AddAttribute(4, "Style", Style);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildButtonContent);
        builder.CloseComponent();
    }

    private void BuildButtonContent(RenderTreeBuilder builder)
    {
        // When Disabled is set, the icon and both text blocks use Color.Dark instead of the Color
        // parameter.
        var color = Disabled ? Color.Dark : Color;

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "height: 100px; width: 100px; display: flex; justify-content: center; align-items: center;");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "style", "text-align:center; display:flex; flex-direction: column; justify-content: center; align-items: center;");

        builder.OpenComponent<MudIcon>(10);
        builder.AddAttribute(11, "Color", color);
        builder.AddAttribute(12, "Icon", Icon);
        builder.AddAttribute(13, "Size", Size.Medium);
        builder.AddAttribute(14, "Style", _IconStyle);
        builder.CloseComponent();

        if (ChildContent is not null)
        {
            builder.OpenComponent<MudText>(15);
            builder.AddAttribute(16, "Color", color);
            builder.AddAttribute(17, "Typo", Typo);
            builder.AddAttribute(18, "Style", "display: inline-block;");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(inner => inner.AddContent(20, ChildContent)));
            builder.CloseComponent();
        }

        // Read mode shows Text as plain text. Edit mode replaces it with a field bound to
        // edit_text plus the confirm and cancel buttons.
        if (!_EditMode)
        {
            builder.OpenComponent<MudText>(21);
            builder.AddAttribute(22, "Color", color);
            builder.AddAttribute(23, "Typo", Typo);
            builder.AddAttribute(24, "Style", "display: inline-block;");
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(inner => inner.AddContent(26, Text)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudTextField<string>>(27);
            // submitting keeps the edit controls disabled while OnTextEdit is still running.
            builder.AddAttribute(28, "Disabled", Disabled || submitting);
            builder.AddAttribute(29, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this,
                (KeyboardEventArgs e) => EventHelper.InvokeIfEnter(e, () => { InvokeAsync(ConfirmEdit); })));
            builder.AddAttribute(30, "Style", "padding: 0px; margin: 0px;");
            builder.AddAttribute(31, "MaxLength", MaxTextLength);
            builder.AddAttribute(32, "Text", edit_text);
            // Typing changes only edit_text. Text stays as it was until ConfirmEdit, so a cancel
            // leaves the label unchanged.
            builder.AddAttribute(33, "TextChanged", EventCallback.Factory.Create<string>(this, (string value) => { edit_text = value; }));
            // OnAfterRenderAsync uses this captured reference to select the field's contents.
            builder.AddComponentReferenceCapture(34, value => edit_field = (MudTextField<string>)value);
            builder.CloseComponent();

            builder.AddMarkupContent(35, " ");

            builder.OpenComponent<MudIconButton>(36);
            builder.AddAttribute(37, "Disabled", Disabled || submitting);
            builder.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmEdit));
            builder.AddAttribute(39, "Size", Size.Small);
            builder.AddAttribute(40, "Icon", ConfirmIcon);
            builder.AddAttribute(41, "Color", Color.Primary);
            builder.CloseComponent();

            builder.AddMarkupContent(42, " ");

            builder.OpenComponent<MudIconButton>(43);
            builder.AddAttribute(44, "Disabled", Disabled || submitting);
            builder.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEdit));
            builder.AddAttribute(46, "Size", Size.Small);
            builder.AddAttribute(47, "Icon", CancelIcon);
            builder.AddAttribute(48, "Color", Color.Warning);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    public async Task Edit()
    {
        _EditMode = true;
        await InvokeAsync(StateHasChanged);
    }

    public async Task CancelEdit()
    {
        _EditMode = false;
        await InvokeAsync(StateHasChanged);
    }

    public async Task ConfirmEdit()
    {
        // If Validate returns a message, it is shown as an error snackbar and the method returns
        // early. Edit mode and the draft stay in place so the user can correct the text.
        if (Validate is not null)
        {
            var msg = Validate(edit_text);

            if (msg is not null)
            {
                snack_bar.Add(msg, Severity.Error);
                return;
            }
        }

        // Text must be copied before _EditMode is cleared, because the setter sets edit_text to
        // null. For example, the draft "Vault B" becomes Text, the label shows "Vault B", and then
        // OnTextEdit receives "Vault B".
        Text = edit_text;
        submitting = true;
        _EditMode = false;

        // The new label is rendered before the callback is awaited, so the screen updates even
        // while OnTextEdit is still running.
        await InvokeAsync(StateHasChanged);
        try
        {
            await OnTextEdit.InvokeAsync(Text);
        }
        catch
        {
            //an exception in BigButton onconfirm... should not break the control flow of the bigbutton
        }
        // Reached whether the callback succeeded or threw, since any exception is caught above.
        submitting = false;
        await InvokeAsync(StateHasChanged);

    }

    string edit_text;
    MudTextField<string> edit_field;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The _EditMode setter sets this flag, and it is cleared before the await. Selection
        // therefore happens once, on the first render after entering edit mode, when edit_field
        // has just been captured.
        if (trigger_focus)
        {
            trigger_focus = false;

            await edit_field.SelectAsync();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    bool trigger_focus = false;
    bool submitting = false;

    private async Task HandleClick(MouseEventArgs args)
    {
        // While editing, button clicks are swallowed instead of being forwarded.
        if (!_EditMode)
        {
            await OnClick.InvokeAsync(args);
        }
    }

    /// <summary>
    /// Lets code that holds a reference to this component ask for a re-render.
    /// </summary>
    public async Task RefreshUi()
    {
        await InvokeAsync(StateHasChanged);
    }
}
