/*
 * Shows fixed regex examples for matching addresses and offers a help page. The help page is
 * opened directly, or, when online activity is off in settings, its address is shown through
 * QrCode_Dialog instead. Each example is a caption MudText followed by the pattern in its own
 * MudText, separated by 10px spacer markup. Ok closes with Ok(true), while the help button leaves
 * this dialog open.
 */
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Shared.Utility;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class RegexCheatSheet_Dialog : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, "This tool supports regex matching. Several examples are;")));
                content.CloseComponent();
                content.AddMarkupContent(5, "\r\n        <div style=\"height: 10px;\"></div>\r\n        ");

                // First example: an unanchored pattern matches the word at any position in the
                // text.
                content.OpenComponent<MudText>(6);
                content.AddAttribute(7, "Typo", Typo.caption);
                content.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, "Searches for the word \"pe1ion\" anywhere in the address.")));
                content.CloseComponent();
                content.AddMarkupContent(10, "\r\n        ");
                content.OpenComponent<MudText>(11);
                content.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "pe1ion")));
                content.CloseComponent();
                content.AddMarkupContent(14, "\r\n        <div style=\"height: 10px;\"></div>\r\n        ");

                content.OpenComponent<MudText>(15);
                content.AddAttribute(16, "Typo", Typo.caption);
                content.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Searches for the word \"pe1ion\" at the start of the address, five characters in (\"ban_1pe1ion...\").")));
                content.CloseComponent();
                content.AddMarkupContent(19, "\r\n        ");
                // ^ anchors the match to the start, and each dot takes exactly one character. So
                // five dots require exactly five characters before the word.
                content.OpenComponent<MudText>(20);
                content.AddAttribute(21, "ChildContent", (RenderFragment)(text => text.AddContent(22, "^.....pe1ion")));
                content.CloseComponent();
                content.AddMarkupContent(23, "\r\n        <div style=\"height: 10px;\"></div>\r\n        ");

                content.OpenComponent<MudText>(24);
                content.AddAttribute(25, "Typo", Typo.caption);
                content.AddAttribute(26, "ChildContent", (RenderFragment)(text => text.AddContent(27, "Searches for the word \"pe1ion\" at the start of the address five to ten character in (\"ban_1..pe1ion...\").")));
                content.CloseComponent();
                content.AddMarkupContent(28, "\r\n        ");
                // {5,10} lets the dot repeat five to ten times. The word may therefore begin
                // anywhere from the sixth to the eleventh character.
                content.OpenComponent<MudText>(29);
                content.AddAttribute(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, "^.{5,10}pe1ion")));
                content.CloseComponent();
            }));
            builder.AddAttribute(32, "DialogActions", (RenderFragment)(actions =>
            {
                // This button does not close the dialog. HelpLinkClick decides how the help
                // address is delivered.
                actions.OpenComponent<MudButton>(33);
                actions.AddAttribute(34, "Color", Color.Info);
                actions.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpLinkClick));
                actions.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddContent(37, "More on Regex")));
                actions.CloseComponent();
                actions.AddMarkupContent(38, "\r\n        ");
                actions.OpenComponent<MudSpacer>(39);
                actions.CloseComponent();
                actions.AddMarkupContent(40, "\r\n        ");
                actions.OpenComponent<MudButton>(41);
                actions.AddAttribute(42, "Color", Color.Primary);
                actions.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actions.AddAttribute(44, "Variant", Variant.Filled);
                actions.AddAttribute(45, "ChildContent", (RenderFragment)(text => text.AddContent(46, "Ok")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }

        private void Confirm()
        {

            MudDialog.Close(DialogResult.Ok(true));

        }
        /// <summary>
        /// Reads AllowOnlineActivity on each click, so a settings change takes effect without
        /// reopening the dialog.
        /// </summary>
        private void HelpLinkClick()
        {
            string uri = "https://regexr.com/";
            if (app_data.State.Settings.AllowOnlineActivity)
            {

                Utils.OpenUrl(uri);
            }
            else
            {
                // The keys must match QrCode_Dialog's parameter property names, Text and Payload,
                // or Blazor throws when it sets the parameters. The address fills both, so it
                // appears as text and as the QR code.
                DialogParameters dialog_params = new DialogParameters
                {
                    ["Text"] = uri,
                    ["Payload"] = uri,
                };
                // Opens a second dialog on top of this one, titled Offline Mode Link, without
                // awaiting its result.
                dialog_service.Show<QrCode_Dialog>("Offline Mode Link", dialog_params);
            }
        }

        [Inject]
        IDialogService? dialog_service { get; set; }

        /// <summary>
        /// Supplies the settings read in HelpLinkClick.
        /// </summary>
        [Inject]
        private AppData app_data { get; set; }
    }
}
