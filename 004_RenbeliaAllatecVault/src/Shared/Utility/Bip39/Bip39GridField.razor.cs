/*
 * Renders one recovery-word cell. It has a link toggle bound to Data.LockLeft and a text input
 * two-way bound to Data.DisplayText, which is checked against the BIP39 word list for Language. On
 * the last cell only, a second toggle is bound to Data.LockEnd. The shared Bip39RecoveryFieldData
 * holds all state: every edit writes to it, and the parent grid reacts through its events.
 * OnInitialized registers this component as Data.Element, so holders of the data can reach it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Bip39Fast;
using Bip39Fast.RecoveryJobs;
using System.Threading.Tasks;
using System;
using System.ComponentModel.DataAnnotations;

namespace Renbelia.Allatec.Vault.Shared.Utility.Bip39
{
    public class Bip39GridField : ComponentBase
    {
        /// <summary>
        /// SVG path markup for the untoggled state of both lock buttons; LinkIcon below is their
        /// toggled state.
        /// </summary>
        private const string LinkOffIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.39 11L16 12.61V11zM17 7h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1 0 1.27-.77 2.37-1.87 2.84l1.4 1.4C21.05 15.36 22 13.79 22 12c0-2.76-2.24-5-5-5zM2 4.27l3.11 3.11C3.29 8.12 2 9.91 2 12c0 2.76 2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1 0-1.59 1.21-2.9 2.76-3.07L8.73 11H8v2h2.73L13 15.27V17h1.73l4.01 4.01 1.41-1.41L3.41 2.86 2 4.27z\"/>";
        private const string LinkIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M17 7h-4v2h4c1.65 0 3 1.35 3 3s-1.35 3-3 3h-4v2h4c2.76 0 5-2.24 5-5s-2.24-5-5-5zm-6 8H7c-1.65 0-3-1.35-3-3s1.35-3 3-3h4V7H7c-2.76 0-5 2.24-5 5s2.24 5 5 5h4v-2zm-3-4h8v2H8z\"/>";

        [Parameter]
        [EditorRequired]
        public Bip39RecoveryFieldData Data { get; set; }
        [Parameter]
        [EditorRequired]
        public int Index { get; set; }
        [Parameter]
        [EditorRequired]
        public Bip39Language Language { get; set; }
        [Parameter]
        public bool Disabled { get; set; } = false;
        [Parameter]
        public bool IsLast { get; set; } = false;

        /// <summary>
        /// Assigned by the reference capture during rendering, so it is null until the first
        /// render. ClearError depends on it.
        /// </summary>
        public MudTextField<string> TextElement;
        /// <summary>
        /// While true, Validate accepts every input, so clearing the text does not mark the emptied
        /// cell.
        /// </summary>
        private bool clear_error = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "Row", true);
            builder.AddAttribute(2, "Spacing", 3);
            builder.AddAttribute(3, "Style", "width: 100%;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<MudToggleIconButton>(5);
                stackBuilder.AddAttribute(6, "Icon", LinkOffIcon);
                stackBuilder.AddAttribute(7, "ToggledIcon", LinkIcon);
                stackBuilder.AddAttribute(8, "Color", Color.Default);
                stackBuilder.AddAttribute(9, "ToggledColor", Color.Primary);
                stackBuilder.AddAttribute(10, "Size", Size.Small);
                stackBuilder.AddAttribute(11, "ToggledSize", Size.Small);
                // The toggle state is read from and written back to the shared data, so it
                // survives re-renders and stays visible to the parent.
                stackBuilder.AddAttribute(12, "Toggled", Data.LockLeft);
                stackBuilder.AddAttribute(13, "ToggledChanged", EventCallback.Factory.Create<bool>(this, value => Data.LockLeft = value));
                stackBuilder.CloseComponent();
                stackBuilder.AddMarkupContent(14, "\r\n    ");
                stackBuilder.OpenElement(15, "div");
                stackBuilder.AddAttribute(16, "style", "position: relative;");
                stackBuilder.OpenComponent<MudTextField<string>>(17);
                // Validate returns null for a listed word and an empty string otherwise. IsValid
                // reuses the same function for the adornment.
                stackBuilder.AddAttribute(18, "Validation", new Func<string, string>(Validate));
                stackBuilder.AddAttribute(19, "Style", "width: 100%;");
                // Labels are one-based: Index 0 shows "1".
                stackBuilder.AddAttribute(20, "Label", (Index + 1).ToString());
                // With Immediate, each keystroke updates Data.DisplayText. Turning suppression off
                // lets a new Text value, such as a word the parent spread after a paste, replace
                // what a focused field shows.
                stackBuilder.AddAttribute(21, "TextUpdateSuppression", false);
                stackBuilder.AddAttribute(22, "Immediate", true);
                stackBuilder.AddAttribute(23, "FullWidth", true);
                stackBuilder.AddAttribute(24, "Adornment", Adornment.Start);
                // An unknown or unfinished word shows the Unknown confidence icon and colour
                // instead of the stored confidence.
                stackBuilder.AddAttribute(25, "AdornmentIcon", IsValid ? Data.ConfidenceIcon : Bip39RecoveryFieldData.GetConfidenceIcon(Bip39RecoveryWord.ConfidenceLevel.Unknown));
                stackBuilder.AddAttribute(26, "AdornmentColor", IsValid ? Data.ConfidenceColor : Bip39RecoveryFieldData.GetConfidenceColor(Bip39RecoveryWord.ConfidenceLevel.Unknown));
                stackBuilder.AddAttribute(27, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, Data.ToggleConfidenceLevel));
                stackBuilder.AddAttribute(28, "Disabled", Disabled);
                stackBuilder.AddAttribute(29, "Text", Data.DisplayText);
                stackBuilder.AddAttribute(30, "TextChanged", EventCallback.Factory.Create<string>(this, value => Data.DisplayText = value));
                stackBuilder.AddComponentReferenceCapture(31, element => TextElement = (MudTextField<string>)element);
                stackBuilder.CloseComponent();
                // Only the last cell gets the end-lock toggle. It is placed absolutely over the
                // right edge of the text field inside the relative div.
                if (IsLast)
                {
                    stackBuilder.OpenComponent<MudToggleIconButton>(32);
                    stackBuilder.AddAttribute(33, "Style", "position: absolute; right: 0px; top: 15px;");
                    stackBuilder.AddAttribute(34, "Icon", LinkOffIcon);
                    stackBuilder.AddAttribute(35, "ToggledIcon", LinkIcon);
                    stackBuilder.AddAttribute(36, "Color", Color.Default);
                    stackBuilder.AddAttribute(37, "ToggledColor", Color.Primary);
                    stackBuilder.AddAttribute(38, "Size", Size.Small);
                    stackBuilder.AddAttribute(39, "ToggledSize", Size.Small);
                    stackBuilder.AddAttribute(40, "Toggled", Data.LockEnd);
                    stackBuilder.AddAttribute(41, "ToggledChanged", EventCallback.Factory.Create<bool>(this, value => Data.LockEnd = value));
                    stackBuilder.CloseComponent();
                }
                stackBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            Data.Element = this;
            Data.OnChangePost += OnChangePost;
        }
        /// <summary>
        /// Runs StateHasChanged through InvokeAsync, so callers off the component's dispatcher can
        /// trigger a re-render.
        /// </summary>
        public async Task Refresh()
        {
            await InvokeAsync(() => { StateHasChanged(); });
        }
        /// <summary>
        /// Empties the text field while clear_error suppresses validation, so the blank cell is not
        /// shown as an error.
        /// </summary>
        public async Task ClearError() 
        { 
            clear_error = true;
            await this.TextElement.Clear();
            InvokeAsync(() => { StateHasChanged(); });
            clear_error = false;
        }
        /// <summary>
        /// Re-runs Validate on the stored text at each render. It is true only for a listed word,
        /// or while clear_error is set.
        /// </summary>
        private bool IsValid { get => Validate(this.Data.DisplayText) == null; }
        private string Validate(string? input)
        {
            if (clear_error) 
            {
                return null;
            }

            // Missing text counts as invalid, the same as an unknown word.
            if (input == null)
            {
                return "";
            }
            // Membership in the list for the selected Language is the only test of validity.
            if (Words.Contains(input, Language))
                return null;

            return "";
        }
        private void OnChangePost(object? sender, EventArgs args)
        {

        }

    }
}
