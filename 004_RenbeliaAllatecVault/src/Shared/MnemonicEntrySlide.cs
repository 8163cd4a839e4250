/*
 * Form that takes a BIP39 mnemonic phrase and an account index, shows the derived address as a
 * preview, and on submit opens a save dialog for the new account. The phrase is filtered as it is
 * typed. Whether it is valid against WordList decides both the preview and whether Submit is
 * enabled. Once the dialog closes without being cancelled, the fields are cleared and the parent
 * is notified through OnSubmit.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Renbelia.Allatec.Vault.Services;
using EventHelper = Renbelia.Allatec.Vault.Utility.EventHelper;

namespace Renbelia.Allatec.Vault.Shared
{
    public class MnemonicEntrySlide : ComponentBase
    {
        [Inject]
        private AppData app_data { get; set; }

        [Inject]
        private IDialogService dialog_service { get; set; }

        [Inject]
        private ISnackbar snack_bar { get; set; }

        /// <summary>
        /// A single validator is shared by all instances, and the shown code uses it only for
        /// ValidateMnemonic.
        /// </summary>
        private static readonly dotnetstandard_bip39.BIP39 bip_39 = new dotnetstandard_bip39.BIP39();

        /// <summary>
        /// This stays null until the first edit and becomes null again after Reset; the render code
        /// treats null as nothing entered and disables Submit.
        /// </summary>
        private string mnemonic_entry_backing;
        private uint mnemonic_entry_index = 0;

        private string MnemonicEntry
        {
            get => mnemonic_entry_backing;
            // Keeps only letters and spaces, lowercased, so digits and punctuation are dropped:
            // 'Abandon, Ability 2' becomes 'abandon ability '. A null value is stored as an empty
            // string.
            set
            {
                var sb = new StringBuilder();
                foreach (var c in value ?? "")
                {
                    if (char.IsLetter(c) || c == ' ')
                        sb.Append(char.ToLower(c));
                }
                mnemonic_entry_backing = sb.ToString();
            }
        }

        [Parameter]
        public dotnetstandard_bip39.BIP39Wordlist WordList { get; set; } = dotnetstandard_bip39.BIP39Wordlist.English;

        [Parameter]
        public EventCallback OnSubmit { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Row", true);
            builder.AddAttribute(2, "AlignItems", AlignItems.Center);
            builder.AddAttribute(3, "Style", "height: 100%;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenElement(5, "div");
                stack.AddAttribute(6, "style", "width: 100%;");
                stack.AddMarkupContent(7, "<div style=\"display:inline-block;\"></div>");

                stack.OpenElement(8, "div");
                stack.AddAttribute(9, "style", "display:inline-block;");
                stack.OpenComponent<MudTextField<string>>(10);
                stack.AddAttribute(11, "Label", "Mnemonic Phrase");
                stack.AddAttribute(12, "Style", "width: 700px;");
                stack.AddAttribute(13, "TextUpdateSuppression", false);
                stack.AddAttribute(14, "Immediate", true);
                // Each key press schedules a re-render through EventHelper.InvokeDelayed with a
                // delay argument of 100, marshalled onto the component's dispatcher with
                // InvokeAsync.
                stack.AddAttribute(15, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => EventHelper.InvokeDelayed(() => { InvokeAsync(StateHasChanged); }, 100)));
                // Because Text is bound to the filtered property, the cleaned phrase is written
                // back into the field after each change.
                stack.AddAttribute(16, "Text", MnemonicEntry);
                stack.AddAttribute(17, "TextChanged", EventCallback.Factory.Create<string>(this, (string value) => { MnemonicEntry = value; }));
                stack.CloseComponent();
                stack.CloseElement();

                stack.OpenElement(19, "div");
                stack.AddAttribute(20, "style", "display:inline-block;");
                stack.OpenComponent<MudNumericField<uint>>(21);
                stack.AddAttribute(22, "Min", 0u);
                stack.AddAttribute(23, "Max", UInt32.MaxValue);
                stack.AddAttribute(24, "Label", "Index");
                stack.AddAttribute(25, "Style", "width: 100px;");
                stack.AddAttribute(26, "TextUpdateSuppression", false);
                stack.AddAttribute(27, "Immediate", true);
                stack.AddAttribute(28, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => EventHelper.InvokeDelayed(() => { InvokeAsync(StateHasChanged); }, 100)));
                // The index is kept in a plain field with no filtering; the numeric field limits
                // it to the full uint range.
                stack.AddAttribute(29, "Value", mnemonic_entry_index);
                stack.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<uint>(this, (uint value) => { mnemonic_entry_index = value; }));
                stack.CloseComponent();
                stack.CloseElement();

                stack.AddMarkupContent(31, "<div style=\"width: 10px; display:inline-block;\"></div>");

                stack.OpenComponent<MudTooltip>(32);
                // The tooltip is empty when nothing is entered or the phrase is valid, and shows a
                // warning otherwise. Submit uses the same check, so it is enabled only for a
                // valid, non-null phrase.
                stack.AddAttribute(33, "Text", MnemonicEntry == null || bip_39.ValidateMnemonic(MnemonicEntry, WordList) ? "" : "Invalid mnenomic.");
                stack.AddAttribute(34, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudButton>(35);
                    tooltip.AddAttribute(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SubmitButton)));
                    tooltip.AddAttribute(37, "Color", Color.Primary);
                    tooltip.AddAttribute(38, "Variant", Variant.Filled);
                    tooltip.AddAttribute(39, "Disabled", MnemonicEntry == null || (!bip_39.ValidateMnemonic(MnemonicEntry, WordList)));
                    tooltip.AddAttribute(40, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddContent(41, "Submit");
                    }));
                    tooltip.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudText>(43);
                stack.AddAttribute(44, "Typo", Typo.button);
                stack.AddAttribute(45, "Style", "font-family: OverpassMono; display: block;");
                stack.AddAttribute(46, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(47, "Preview: ");
                    text.AddContent(48, GetPreview());
                }));
                stack.CloseComponent();

                stack.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns N/A for a blank or invalid phrase. Otherwise it derives the account from the
        /// phrase, WordList and index, passing the string "nano", and returns the address, or null
        /// if the derivation returns null.
        /// </summary>
        private string GetPreview()
        {
            if (string.IsNullOrWhiteSpace(MnemonicEntry) || (!bip_39.ValidateMnemonic(MnemonicEntry, WordList)))
            {
                return "N/A";
            }

            var args = Renbelia.NanoExtensions.FromMnemonic(MnemonicEntry, WordList, mnemonic_entry_index, "nano");

            return args?.Address;
        }

        /// <summary>
        /// Writes the backing field directly because the setter would turn null into an empty
        /// string. The method does not re-render the component itself, so callers have to request a
        /// render.
        /// </summary>
        public void Reset()
        {
            mnemonic_entry_backing = null;
            mnemonic_entry_index = 0;
        }

        /// <summary>
        /// Passes the account built from the current phrase and index to SaveAccount_Dialog and
        /// waits for the dialog to close. If the dialog is cancelled, the entry is left as it was.
        /// Otherwise the form is cleared and re-rendered before the parent's OnSubmit callback
        /// runs.
        /// </summary>
        private async Task SubmitButton()
        {
            var args = new DialogParameters
            {
                ["NewAccount"] = Data.State.Vanity.NewBananoAccountArgs.FromMnemonic(MnemonicEntry, WordList, mnemonic_entry_index)
            };
            var dialog = dialog_service.Show<Dialog.SaveAccount_Dialog>("", args, new DialogOptions());
            var state = await dialog.Result;
            if (state.Canceled)
            {
                return;
            }

            Reset();
            await InvokeAsync(StateHasChanged);
            await OnSubmit.InvokeAsync();
        }
    }
}
