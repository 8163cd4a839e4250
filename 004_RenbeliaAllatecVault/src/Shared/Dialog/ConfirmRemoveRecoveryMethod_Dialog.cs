namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class ConfirmRemoveRecoveryMethod_Dialog : ClearVaultItemData_Dialog
    {
        /// <summary>
        /// Only the two texts differ; the markup and behaviour are inherited.
        /// </summary>
        public ConfirmRemoveRecoveryMethod_Dialog()
        {
            Message = "The recovery method will be removed from this item.";
            ConfirmText = "Remove";
        }
    }
}
