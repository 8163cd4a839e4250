namespace Bip39Fast.RecoveryCore
{
    /// <summary>
    /// What a recovery (or a new vault item) produces.
    /// </summary>
    public enum VaultItemType
    {
        Generic,
        Mnemonic,
        Password,
        Note,
        Banano,
        Banano_Address,
        Nano,
        Nano_Address,
        NanoSeed,
        Ethereum,
        EncryptedFile,
        File_System,
        NewContact,
        NewForm,
        NewLogin,
        Questionnaire
    }
    public enum ComputeModeType
    {
        cpu
    }
    /// <summary>
    /// The BIP39 word lists a mnemonic may be written in.
    /// </summary>
    public enum Bip39Language
    {
        English,
        Japanese,
        Spanish,
        ChineseSimplified,
        ChineseTraditional,
        French,
        PortugueseBrazil,
        Czech
    }
}
