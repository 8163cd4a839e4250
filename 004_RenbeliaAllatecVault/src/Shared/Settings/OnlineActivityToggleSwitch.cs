using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;

namespace Renbelia.Allatec.Vault.Shared.Settings
{
    /// <summary>
    /// Switch bound to AllowOnlineActivity; each change is saved at once.
    /// </summary>
    public class OnlineActivityToggleSwitch : ComponentBase
    {
        [Inject]
        private AppData app_data { get; set; } = default!;
        bool Checked
        {
            get
            {
                // Settings is dereferenced without a null guard here, so it must already be loaded
                // before the first render.
                return app_data.State.Settings.AllowOnlineActivity;
            }
            set
            {
                // Every change is saved, even when the value is the same as before, because there
                // is no equality check as there is in the logging switch.
                app_data.State.Settings.AllowOnlineActivity = value;
                app_data.State.SaveLauncherSettings();
            }
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::MudBlazor.MudSwitch<global::System.Boolean>>(0);
            __builder.AddAttribute(1, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>((global::MudBlazor.Color)(global::MudBlazor.Color.Primary)));
            __builder.AddAttribute(2, "UnCheckedColor", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>((global::MudBlazor.Color)(global::MudBlazor.Color.Dark)));
            __builder.AddAttribute(3, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(Checked));
            __builder.AddAttribute(4, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => Checked = __value, Checked))));
            // The label is passed as ChildContent rather than through the Label parameter that the
            // logging switch uses.
            __builder.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(6, "Allow External Connections");
            }
            ));
            __builder.CloseComponent();
        }
    }
}
