namespace Renbelia.Allatec.Vault.Shared.Dialog
{
    public class ConfirmReplaceRecoveryMethod_Dialog : ClearVaultItemData_Dialog
    {
        /// <summary>
        /// Reuses the clear dialog, changing only its message and button.
        /// </summary>
        public ConfirmReplaceRecoveryMethod_Dialog()
        {
            Message = "This item already has a recovery method of this type. Setting up a new one replaces it.";
            ConfirmText = "Replace";
        }
    }
}
