/*
 * Code-behind for a dialog that receives a VanityQuery from its caller and can only be closed as
 * confirmed.
 */
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public partial class VanityQueryInfo_Dialog
    {
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        [Parameter]
        [EditorRequired]
        public VanityQuery Query { get; set; }


        private void Confirm()
        {
            // Closing with Ok(true) lets a caller awaiting the result tell this apart from a
            // cancel.
            MudDialog.Close(DialogResult.Ok(true));
        }

        [Inject] private AppData app_data { get; set; }

    }
}
