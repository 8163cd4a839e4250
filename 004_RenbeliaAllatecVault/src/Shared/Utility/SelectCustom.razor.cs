/*
 * Offers a dropdown with the options BAN and Custom, and shows a text field beside it while Custom
 * is selected. Selection changes from the MudSelect go through the selected_values setter, which
 * also copies the first selected value into EditValue, so picking Custom starts the text field
 * with the text "Custom". GetValue returns the selected option, or the typed text in Custom mode.
 * The Value parameter is applied once, after the first render, as the initial selection.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Nano.Net;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Renbelia.Allatec.Vault.Shared.Utility
{
    public class SelectCustom : ComponentBase
    {
        private IEnumerable<string> selected_values_backing;
        /// <summary>
        /// Every set resets EditValue: a null or empty selection gives "", and any other selection
        /// gives its first value.
        /// </summary>
        private IEnumerable<string> selected_values
        {
            get => selected_values_backing;
            set
            {
                if (value == null || !value.Any())
                {
                    EditValue = "";
                }
                else
                {
                    EditValue = value.First();
                }

                selected_values_backing = value;
            }
        }

        /// <summary>
        /// True only when the first selected value is exactly "Custom"; a null or empty selection
        /// means not editing.
        /// </summary>
        public bool IsEditMode 
        {
            get => selected_values != null && selected_values.Any() && selected_values.FirstOrDefault() == "Custom"; 
        }

        public string EditValue { get; set; }

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }
        
        /// <summary>
        /// Narrows the select to 200px in Custom mode; the style is empty otherwise and before ms
        /// is captured.
        /// </summary>
        private string style { get => ms != null && IsEditMode ? $"width: 200px;" : ""; }
        private MudSelect<string> ms;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "width: 100%;");

            builder.OpenComponent<MudSelect<string>>(2);
            builder.AddAttribute(3, "Style", style);
            builder.AddAttribute(4, "ReadOnly", ReadOnly);
            builder.AddAttribute(5, "SelectedValues", selected_values);
            builder.AddAttribute(6, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, values => selected_values = values));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(options =>
            {
                options.OpenComponent<MudSelectItem<string>>(8);
                options.AddAttribute(9, "Value", "BAN");
                options.AddAttribute(10, "ChildContent", (RenderFragment)(item => item.AddContent(11, "BAN")));
                options.CloseComponent();

                options.OpenComponent<MudSelectItem<string>>(12);
                options.AddAttribute(13, "Value", "Custom");
                options.AddAttribute(14, "ChildContent", (RenderFragment)(item => item.AddContent(15, "Custom")));
                options.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(16, value => ms = (MudSelect<string>)value);
            builder.CloseComponent();

            if (IsEditMode)
            {
                builder.OpenComponent<MudTextField<string>>(17);
                builder.AddAttribute(18, "ReadOnly", ReadOnly);
                builder.AddAttribute(19, "Text", EditValue);
                // Typed text goes only to EditValue; selected_values keeps "Custom", so IsEditMode
                // stays true while typing.
                builder.AddAttribute(20, "TextChanged", EventCallback.Factory.Create<string>(this, text => EditValue = text));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Outside Custom mode selected_values must be non-null, since Enumerable.FirstOrDefault
        /// throws on a null source.
        /// </summary>
        public string GetValue()
        {
            if (!IsEditMode) { return selected_values.FirstOrDefault(); }
            return EditValue;
        }

        /// <summary>
        /// ms is assigned only once the MudSelect has rendered, so the initial selection is set
        /// here, on the first render only. A null Value starts the selection at BAN.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (!firstRender) { return; }

            ms.SelectedValues = new[] { Value ?? "BAN" };

            base.OnAfterRender(firstRender);
        }
    }
}
