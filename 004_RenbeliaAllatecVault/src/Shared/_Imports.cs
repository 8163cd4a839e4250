/*
 * Declares a component whose render tree is empty, so it draws nothing; it only inherits
 * ComponentBase.
 */
namespace Renbelia.Allatec.Vault.Shared
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Forms;
    using Renbelia.Allatec.Vault.Services;
    using Renbelia.Allatec.Vault.Data.State;


    public class _Imports : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
        }
    }
}
