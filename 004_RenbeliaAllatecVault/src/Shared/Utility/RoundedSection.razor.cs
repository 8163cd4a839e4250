/*
 * Renders only a fixed "RoundedSection" heading; it takes no parameters and holds no state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renbelia.Allatec.Vault.Shared.Utility
{
    public class RoundedSection : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>RoundedSection</h3>");
        }
    }
}
