using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Recovery;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using System.Runtime.Serialization;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;

namespace Renbelia.Allatec.Vault.Data.State.Vault
{
    /// <summary>
    /// What a vault shows of an item while it is locked, and its unlocks, each of which holds the
    /// item's data encrypted under its own key.
    /// </summary>
    [DataContract]
    public class VaultItemDescription
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Preview { get; set; }
        [DataMember]
        public string TextDescription { get; set; }
        [DataMember]
        public string PasswordHint { get; set; }
        [DataMember]
        public VaultCategory? Section { get; set; }
        [DataMember]
        public VaultItemType? Subsection { get; set; }
        [DataMember]
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        [DataMember]
        public VaultItemUnlocks Unlocks { get; set; } = new VaultItemUnlocks();

        /// <summary>
        /// Returns false when there is no password unlock; the indexer is reached only after
        /// Contains succeeds. A password unlock still on the default password does not count.
        /// </summary>
        public bool HasPassword => Unlocks.Contains(VaultItemUnlock.VaultItemUnlockType.password) && !Unlocks[VaultItemUnlock.VaultItemUnlockType.password].IsUsingDefaultPassword;
        /// <summary>
        /// The item that holds the vault's folder tree is not listed.
        /// </summary>
        public bool IsHidden => Properties.ContainsKey("FileSystem");

        public VaultItemDescription() { }

        /// <summary>
        /// Id is not set here; callers call SetId or assign Id afterwards. The new item starts with
        /// exactly one unlock, a password unlock.
        /// </summary>
        public VaultItemDescription(NewVaultItemArgs args, string password, string text_description, string password_hint)
        {
            Name = args.Name;
            Preview = args.GetPreview();
            Section = args.Category;
            Subsection = args.SubCategory;
            TextDescription = text_description;
            PasswordHint = password_hint;
            Unlocks.Add(new PasswordUnlock() { Password = password });
        }

        /// <summary>
        /// 32 lowercase hex digits with no hyphens ("N" format).
        /// </summary>
        public static string CreateId() => Guid.NewGuid().ToString("N");

        public void SetId() => Id = CreateId();
    }
}
