/*
 * Dialog shown for a required Address string, where Close ends the dialog with an Ok(true) result.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public partial class MonKeyView_Dialog
    {
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }


        [Parameter, EditorRequired] public string Address { get; set; }



        private void Close()
        {
            MudDialog.Close(DialogResult.Ok(true));
        }
    }
}
