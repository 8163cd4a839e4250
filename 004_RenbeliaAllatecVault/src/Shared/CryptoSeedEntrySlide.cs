/*
 * Turns a 64-character hex seed and an index into a previewed address, and on submit opens a save
 * dialog for the derived account. A second component shows a sign-up button to unauthorized users
 * only. Typed input passes through the SeedEntry setter, which drops non-hex characters and
 * uppercases the rest. GetPreview and the Submit button's disabled state then read that filtered
 * value on every render. When the dialog returns without cancellation, the fields are reset, the
 * component re-renders, and OnSubmit notifies the parent.
 */
using System.Text;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Utility;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared
{
    public class CryptoSeedEntrySlide : ComponentBase
    {
        /// <summary>
        /// Holds the filtered, uppercased seed. It is null only before the first edit and after
        /// Reset, because the setter stores an empty string instead of null.
        /// </summary>
        string? seed_entry_backing;
        /// <summary>
        /// The account index passed with the seed to both the preview and the saved account; it
        /// starts at 0.
        /// </summary>
        uint seed_entry_index;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Row", true);
            builder.AddAttribute(2, "AlignItems", (AlignItems?)AlignItems.Center);
            builder.AddAttribute(3, "Style", "height: 100%;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => {
                content.OpenElement(5, "div");
                content.AddAttribute(6, "style", "width: 100%;");

                content.OpenElement(7, "div");
                content.AddAttribute(8, "style", "display:inline-block;");
                content.OpenComponent<MudTextField<string>>(9);
                content.AddAttribute(10, "Label", "Seed");
                content.AddAttribute(11, "Style", "width: 700px;");
                content.AddAttribute(12, "TextUpdateSuppression", false);
                // MaxLength 64 matches the exact length that GetPreview and the Submit button
                // require.
                content.AddAttribute(13, "MaxLength", 64);
                content.AddAttribute(14, "Immediate", true);
                // Each key press asks EventHelper.InvokeDelayed to re-render with a delay argument
                // of 100. This lets the preview and the Submit state catch up after TextChanged
                // has stored the value.
                content.AddAttribute(15, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) =>
                    EventHelper.InvokeDelayed(() => {
                        InvokeAsync(StateHasChanged);
                    }, 100)));
                content.AddAttribute(16, "Text", SeedEntry);
                // The value goes through the SeedEntry setter, so pasted text such as "ab-12 CD"
                // is stored as "AB12CD". With suppression off, the field then shows the filtered
                // text back to the user.
                content.AddAttribute(17, "TextChanged", EventCallback.Factory.Create<string>(this, (string value) => {
                    SeedEntry = value;
                }));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(18, "\r\n        ");

                content.OpenElement(19, "div");
                content.AddAttribute(20, "style", "display:inline-block;");
                content.OpenComponent<MudNumericField<uint>>(21);
                // The range spans every uint value, so any index the field can parse is accepted
                // unchanged.
                content.AddAttribute(22, "Min", 0u);
                content.AddAttribute(23, "Max", uint.MaxValue);
                content.AddAttribute(24, "Label", "Index");
                content.AddAttribute(25, "Style", "width: 100px;");
                content.AddAttribute(26, "TextUpdateSuppression", false);
                content.AddAttribute(27, "Immediate", true);
                content.AddAttribute(28, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) =>
                    EventHelper.InvokeDelayed(() => {
                        InvokeAsync(StateHasChanged);
                    }, 100)));
                content.AddAttribute(29, "Value", seed_entry_index);
                content.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<uint>(this, (uint value) => {
                    seed_entry_index = value;
                }));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(31, "\r\n        <div style=\"width: 10px; display:inline-block;\"></div>\r\n        ");

                content.OpenComponent<MudButton>(32);
                content.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitButton));
                content.AddAttribute(34, "Color", Color.Primary);
                content.AddAttribute(35, "Variant", Variant.Filled);
                // Submit stays disabled until the filtered seed has at least 64 characters.
                // Because the field caps input at 64 and filtering only removes characters, that
                // means exactly 64.
                content.AddAttribute(36, "Disabled", SeedEntry == null || SeedEntry.Length < 64);
                content.AddAttribute(37, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(38, "Submit");
                }));
                content.CloseComponent();
                content.AddMarkupContent(39, "\r\n        ");

                content.OpenComponent<MudText>(40);
                content.AddAttribute(41, "Typo", Typo.button);
                content.AddAttribute(42, "Style", "font-family: OverpassMono; display: block;");
                content.AddAttribute(43, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(44, "Preview: ");
                    text.AddContent(45, GetPreview());
                }));
                content.CloseComponent();

                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        [Inject] ISnackbar snack_bar { get; set; }
        [Inject] AppData app_data { get; set; }
        [Inject] IDialogService dialog_service { get; set; }

        /// <summary>
        /// The setter keeps only 0-9, a-f and A-F and uppercases what it keeps; a null value
        /// becomes an empty string. Example: "0x1f" keeps '0', '1' and 'f' and is stored as "01F".
        /// </summary>
        string? SeedEntry { 
            get => seed_entry_backing; 
            set {
                StringBuilder sb = new StringBuilder();
                
                foreach(var c in value ?? "") {
                    if(IsCharHex(c)) {
                        sb.Append(char.ToUpper(c));
                    }
                }

                seed_entry_backing = sb.ToString();
            } 
        }

        [Parameter]
        public EventCallback OnSubmit { get; set; }

        /// <summary>
        /// Shows "N/A" unless the seed is exactly 64 characters long. Otherwise it builds a
        /// Nano.Net.Account from the seed, the index and the "ban" prefix, and shows that account's
        /// Address.
        /// </summary>
        string GetPreview() => 
            string.IsNullOrWhiteSpace(SeedEntry) || SeedEntry.Length != 64 ? "N/A" : new Nano.Net.Account(SeedEntry, seed_entry_index, "ban").Address;

        /// <summary>
        /// Writes the backing fields directly, so the seed goes back to null rather than the empty
        /// string the setter would store. Callers must re-render afterwards, as SubmitButton does.
        /// </summary>
        public void Reset() {
            seed_entry_backing = null;
            seed_entry_index = 0;
        }


        /// <summary>
        /// Accepts ASCII hex digits only. The range checks are inclusive, so '9', 'f' and 'F' pass,
        /// while 'g' or a full-width digit fails.
        /// </summary>
        static bool IsCharHex(char c) {
            if (CheckInRange(c, '0', '9')) {
                return true;
            }
            else if (CheckInRange(c, 'a', 'f')) {
                return true;
            }
            else if (CheckInRange(c, 'A', 'F')) {
                return true;
            }
            else {
                return false;
            }

            static bool CheckInRange(char c, char low, char high) {
                if(c < low) {
                    return false;
                }
                else if(c > high) {
                    return false;
                }
                else {
                    return true;
                }
            }
        }

 

        /// <summary>
        /// Passes the account arguments, built from the current seed and index, to the dialog under
        /// the "NewAccount" key. It then waits for the dialog to close before doing anything else.
        /// </summary>
        async Task SubmitButton() {
            var parameters = new DialogParameters() {
                ["NewAccount"] = Data.State.Vanity.NewBananoAccountArgs.FromSeed(SeedEntry, seed_entry_index)
            };

            var options = new DialogOptions();

            var reference = dialog_service.Show<Dialog.SaveAccount_Dialog>("", parameters, options);
            var result = await reference.Result;

            // A cancelled dialog leaves the seed and index in place, so the user can adjust them
            // and submit again.
            if(result.Canceled) {
                return;
            }

            // Reset and the re-render run before OnSubmit, so the parent is notified only after
            // the slide has been cleared.
            Reset();
            await InvokeAsync(StateHasChanged);
            await OnSubmit.InvokeAsync();
            
        }
    }


    /// <summary>
    /// Renders an empty fragment for authorized users and a Sign Up button for everyone else, using
    /// AuthorizeView's two templates.
    /// </summary>
    public class CtaButtons : ComponentBase {
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized => {
            }));
            builder.AddAttribute(2, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized => {
                notAuthorized.OpenComponent<MudButton>(3);
                notAuthorized.AddAttribute(4, "Style", "width: 100; height: 60px;");
                notAuthorized.AddAttribute(5, "Color", Color.Primary);
                notAuthorized.AddAttribute(6, "ChildContent", (RenderFragment)(text => {
                    text.AddContent(7, "Sign Up");
                }));
                notAuthorized.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
