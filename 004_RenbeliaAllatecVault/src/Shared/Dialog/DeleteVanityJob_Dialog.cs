namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class DeleteVanityJob_Dialog : ClearVaultItemData_Dialog
    {
        /// <summary>
        /// Same dialog as ClearVaultItemData_Dialog, with removal wording only.
        /// </summary>
        public DeleteVanityJob_Dialog()
        {
            Message = "The search and the addresses it found will be removed.";
            ConfirmText = "Remove";
        }
    }
}
