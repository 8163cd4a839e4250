/*
 * Card component code-behind whose click handler sends its Link one of two ways, chosen by the
 * AllowOnlineActivity setting read from injected AppData. With online activity allowed, the link
 * goes to Utils.OpenUrl. Otherwise the injected IDialogService shows a QR code dialog instead.
 */
using Renbelia.Allatec.Vault.Shared.Dialog;
using Renbelia.Allatec.Vault.Shared.Utility;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared.Cards;

public partial class FeatureCard
{
    [Parameter, EditorRequired]
    public string HeaderText { get; set; }

    [Parameter, EditorRequired]
    public string ValueText { get; set; }

    [Parameter]
    public Typo Typo { get; set; } = Typo.h4;

    [Parameter]
    public bool OpenInBrowser { get; set; }

    [Parameter]
    public string Target { get; set; } = "_self";

    [Parameter]
    public string InnerDivPadding { get; set; } = "10px";

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public string Link { get; set; }

    [Parameter]
    public string ImgSrc { get; set; }

    private void OnClick()
    {
        if (app_data.State.Settings.AllowOnlineActivity)
        {
            Utils.OpenUrl(Link);
        }
        else
        {
            // The same Link string goes into both the Text and the Payload dialog parameters.
            dialog_service.Show<QrCode_Dialog>("Offline Mode Link", new DialogParameters { ["Text"] = Link, ["Payload"] = Link });
        }
    }

    [Inject]
    private IDialogService dialog_service { get; set; }
    [Inject]
    private AppData app_data { get; set; }
}
