using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Renbelia.Allatec.Vault.Shared.Dialog;

public partial class ClearVaultItemData_Dialog
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// Subclasses change these defaults in their constructors. Parameters passed to Show still
    /// override them.
    /// </summary>
    [Parameter] public string Message { get; set; } = "This will reset the data. This cannot be undone.";
    [Parameter] public string ConfirmText { get; set; } = "Clear";
}
