namespace Renbelia.Allatec.Vault.Shared.Services.Interfaces
{
    /// <summary>
    /// Abstracts all implementions of the Windows storage vault and specialty key
    /// storage for alternative platforms.
    /// </summary>
    public interface IOsKeyProvider
    {
        /// <summary>
        /// Checks if the current botified platform has a supported implemntion of
        /// this interface.
        /// 
        /// This is to check if the current device supports secure, OS-level key storage.
        /// Windows' suppports DAPI etc...
        /// </summary>
        /// <returns>True/False, This device supports OS level secure storage implementaion.</returns>
        Task<bool> IsSupported();

        /// <summary>
        /// Either generates a new secure key, or load a current key.
        /// </summary>
        /// <param name="vault_id">Vault ID</param>
        /// <param name="first_time">If true, this method will attempt to AES encrypt the key material for future secure storage.</param>
        /// <returns>If first_time is true, an AES encrypted key. Else, a decrypted AES Key</returns>
        Task<string?> GetSecureEncryptionKey(string vault_id, bool first_time);

        /// <summary>
        /// Removes an AES key from the OS secure storage. Will silently ignore
        /// non-existent keys.
        /// </summary>
        /// <param name="vault_id">Vault ID</param>
        Task RemoveKey(string vault_id);
    }
}
