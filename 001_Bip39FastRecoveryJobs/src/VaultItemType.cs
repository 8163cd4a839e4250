namespace Bip39Fast.RecoveryCore
{
    /// <summary>
    /// What a recovery (or a new vault item) produces.
    /// </summary>
    public enum VaultItemType
    {
        Banano,
        Banano_Address,
        EncryptedFile,
        Ethereum,
        File_System,
        Generic,
        Mnemonic,
        Nano,
        NanoSeed,
        Nano_Address,
        NewContact,
        NewForm,
        NewLogin,
        Note,
        Password,
        Questionnaire
    }
    public static class ItemType
    {
        /// <summary>
        /// The ticker of the network an item type belongs to.
        /// </summary>
        public static string GetItemAcronym(VaultItemType type) => type switch
        {
            VaultItemType.Banano or VaultItemType.Banano_Address => "BAN",
            VaultItemType.Nano or VaultItemType.Nano_Address or VaultItemType.NanoSeed => "XNO",
            VaultItemType.Ethereum => "ETH",
            _ => type.ToString(),
        };
    }
    public enum ComputeModeType
    {
        cpu
    }
}
