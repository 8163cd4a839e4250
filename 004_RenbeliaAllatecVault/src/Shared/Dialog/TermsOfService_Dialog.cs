/*
 * A dialog shows the terms text in a bordered box that scrolls, with a consent checkbox that
 * enables the Acknowledge button. Acknowledging records the agreement in the launcher settings,
 * saves them and closes the dialog with Ok(true).
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.Dialog;

public class TermsOfService_Dialog : ComponentBase
{
    [CascadingParameter] MudDialogInstance MudDialog { get; set; }

    bool agreed;
    [Inject] MudTheme theme { get; set; }
    [Inject] AppData app_data { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenElement(2, "div");
            // The border colour comes from the injected theme's light-palette primary text colour.
            // The fixed 300px height with scrolling keeps long terms inside the box.
            content.AddAttribute(3, "style", "width: 100%; height: 300px; border-color: " + theme.PaletteLight.TextPrimary.Value + "; border-width: 1px; border-radius: 8px; overflow: scroll; padding: 15px;");
            content.OpenComponent<AllatecVaultBananoPublicRelease1>(4);
            content.AddAttribute(5, "Version", (object)0);
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.AddAttribute(6, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudSpacer>(7);
            actions.CloseComponent();

            actions.OpenComponent<MudCheckBox<bool>>(9);
            // The agreed field starts false, so the dialog always opens unchecked.
            actions.AddAttribute(10, "Value", agreed);
            actions.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => agreed = value));
            actions.AddAttribute(12, "ChildContent", (RenderFragment)(checkbox => checkbox.AddContent(13, "I Consent")));
            actions.CloseComponent();

            actions.AddMarkupContent(14, "<div style=\"width: 10px;\"></div>");

            actions.OpenComponent<MudButton>(15);
            actions.AddAttribute(16, "Color", Color.Primary);
            actions.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Acknowledge));
            actions.AddAttribute(18, "Variant", Variant.Filled);
            // The button stays disabled until the box is ticked, and the ValueChanged callback's
            // re-render updates this state.
            actions.AddAttribute(19, "Disabled", !agreed);
            actions.AddAttribute(20, "ChildContent", (RenderFragment)(button => button.AddContent(21, "Acknowledge")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    void Acknowledge()
    {
        // The flag is set and then written by SaveLauncherSettings, both before the dialog closes,
        // so the caller receives the Ok result only after the setting has been saved.
        app_data.State.Settings.UserHasAgreedToTermsOfService = true;
        app_data.State.SaveLauncherSettings();
        MudDialog.Close(DialogResult.Ok(true));
    }
}
