using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renbelia.Allatec.Vault.Services;

namespace Renbelia.Allatec.Vault.Shared
{
    public class MonKeyView : ComponentBase
    {
        [Inject]
        private AppData app_data { get; set; }

        [Parameter]
        [EditorRequired]
        public string Address { get; set; }

        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Renders nothing unless online activity is allowed, so the avatar fetch happens only with
        /// consent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (app_data.State.Settings.AllowOnlineActivity)
            {
                builder.OpenComponent<Utility.CachedSvg>(0);
                builder.AddAttribute(1, "Style", Style);
                // Address is appended to the URL as given.
                builder.AddAttribute(2, "Url", "https://monkey.banano.cc/api/v1/monkey/" + Address);
                builder.CloseComponent();
            }
        }
    }
}
