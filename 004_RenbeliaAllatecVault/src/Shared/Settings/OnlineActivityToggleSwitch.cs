/*
 * Renders a MudSwitch, labelled through its ChildContent, that is bound directly to
 * AllowOnlineActivity in the injected AppData settings. Each change is written and saved at once.
 */
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;

namespace Renbelia.Allatec.Vault.Shared.Settings
{
    public class OnlineActivityToggleSwitch : ComponentBase
    {
        [Inject]
        private AppData app_data { get; set; } = default!;
        /// <summary>
        /// The setter stores and saves on every assignment, even when the value has not changed.
        /// </summary>
        bool Checked
        {
            get
            {
                return app_data.State.Settings.AllowOnlineActivity;
            }
            set
            {
                app_data.State.Settings.AllowOnlineActivity = value;
                app_data.State.SaveLauncherSettings();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSwitch<bool>>(0);
            builder.AddAttribute(1, "Color", Color.Primary);
            builder.AddAttribute(2, "UnCheckedColor", Color.Dark);
            builder.AddAttribute(3, "Value", Checked);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Checked = value));
            // The label is a nested RenderFragment, so sequence number 6 belongs to that
            // fragment's own builder, not to this one.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(label => label.AddContent(6, "Allow External Connections")));
            builder.CloseComponent();
        }
    }
}
