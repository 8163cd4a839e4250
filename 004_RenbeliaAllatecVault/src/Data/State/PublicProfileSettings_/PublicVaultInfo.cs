using BetterLists;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Data.State.PublicProfileSettings_
{
    [DataContract]
    public class PublicVaultInfo
    {
        [DataMember]
        public string Name { get; set; } = "Unnamed";

        // Saved in a way that it can be decrypted without the recovery.
        [DataMember]
        public string? KeychainUnlockId { get; set; }

        [DataMember]
        public EncryptionIterationLevel EncryptionLevel { get; set; } = EncryptionIterationLevel.standard;

        /// <summary>
        /// Set in UTC at construction; deserialization overwrites it with the stored value.
        /// </summary>
        [DataMember]
        public DateTime DateCreated { get; set; } = DateTime.UtcNow;
    }
}
