/*
 * Only declares a ChildContent parameter, with no state or logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Renbelia.Allatec.Vault.Shared.Utility {
    public partial class MainViewDiv : ComponentBase {

        #region Parameters
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        #endregion


    }
}
