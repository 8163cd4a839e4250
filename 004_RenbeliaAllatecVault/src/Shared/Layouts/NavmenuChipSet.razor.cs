using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Layouts
{
    public partial class NavmenuChipSet
    {
        [Inject]
        NavigationManager navigation { get; set; }

        // the same sections as NavMenu
        private static readonly (string Href, string Text)[] sections =
        {
            ("/mainview/dashboard", "Dashboard"),
            ("/mainview/vault", "Vault"),
            ("/mainview/keychain", "Key Chain"),
            ("/mainview/breaker", "Breaker"),
            ("/mainview/generator", "Generator"),
            ("/mainview/guide", "Guide"),
            ("/mainview/bananoinfo", "Banano"),
            ("/mainview/settings", "Settings"),
        };

        protected override void OnInitialized()
        {
            // Redraws after every navigation so the selected chip follows the URL. InvokeAsync
            // runs the redraw on the component's dispatcher.
            navigation.LocationChanged += (_, _) => InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Lets other components ask this one to redraw.
        /// </summary>
        public async Task Update()
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
