/*
 * Shows an avatar image for an address by passing CachedSvg a URL built from the server base and
 * the address, but only when the settings allow online activity; otherwise nothing is rendered.
 */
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
        /// The avatar server's address, from ALLATEC_VAULT_MONKEY_URL where that is set.
        /// </summary>
        private static readonly string MONKEY_URL = Environment.GetEnvironmentVariable("ALLATEC_VAULT_MONKEY_URL") ?? "https://monkey.banano.cc/api/v1/monkey/";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (app_data.State.Settings.AllowOnlineActivity)
            {
                builder.OpenComponent<Utility.CachedSvg>(0);
                builder.AddAttribute(1, "Style", Style);
                // The address is appended as it is, so the base must end with a path separator, as
                // the default does.
                builder.AddAttribute(2, "Url", MONKEY_URL + Address);
                builder.CloseComponent();
            }
        }
    }
}
