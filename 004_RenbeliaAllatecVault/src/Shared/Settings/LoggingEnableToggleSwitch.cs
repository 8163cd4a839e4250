/*
 * Renders a MudSwitch bound to the logging flag in the injected AppData settings. Flipping it
 * stores the new value in the settings, copies it to StaticRuntime.IsLoggingEnabled, saves the
 * launcher settings and then notifies the parent through OnToggle.
 */
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.Static;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;

namespace Renbelia.Allatec.Vault.Shared.Settings
{
    public class LoggingEnableToggleSwitch : ComponentBase
    {
        [Inject]
        private AppData app_data { get; set; } = default!;

        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Raised only after a real change has been stored and saved. It carries no value, so the
        /// parent must read the new state itself.
        /// </summary>
        [Parameter]
        public EventCallback OnToggle { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSwitch<bool>>(0);
            builder.AddAttribute(1, "Color", Color.Primary);
            builder.AddAttribute(2, "UnCheckedColor", Color.Dark);
            builder.AddAttribute(3, "Label", "Enable Logging");
            builder.AddAttribute(4, "Style", Style);
            builder.AddAttribute(5, "Value", logging_toggle);
            // Passing this as receiver makes Blazor re-render the component after the callback, so
            // the switch shows the stored value.
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => logging_toggle = value));
            builder.CloseComponent();
        }
        private bool logging_toggle {
            get {
                return app_data.State.Settings?.EnableLogging ?? false;
            }

            set {
                // Assigning the current value again does nothing: nothing is saved and OnToggle is
                // not raised.
                if (value == app_data.State.Settings.EnableLogging) return;
                app_data.State.Settings.EnableLogging = value;
                StaticRuntime.IsLoggingEnabled = value;
                app_data.State.SaveLauncherSettings();
                OnToggle.InvokeAsync();
            }
        }
    }
}
