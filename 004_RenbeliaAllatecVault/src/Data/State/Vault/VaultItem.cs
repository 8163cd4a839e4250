using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Data.State.Vault
{
    /// <summary>
    /// The unlocked data of a vault item: its named values. The "Settings" value carries the
    /// flags of the item itself.
    /// </summary>
    [DataContract]
    public class VaultItem
    {
        [DataMember]
        public VaultItemDescription Description { get; set; }
        [DataMember]
        public Dictionary<string, VaultItemData> Values { get; set; } = new Dictionary<string, VaultItemData>();

        public VaultItemData GetSettingsData()
        {
            return Values.TryGetValue("Settings", out var settings) ? settings : new VaultItemData();
        }

        public KeyValuePair<string, VaultItemData>? GetFirstDataWithFlag(IEnumerable<string> flag)
        {
            return Values.Where(x => x.Value.HasFlag(flag)).Cast<KeyValuePair<string, VaultItemData>?>().FirstOrDefault();
        }

        /// <summary>
        /// The shown values flagged for the left column; online-only content only when online
        /// activity is allowed.
        /// </summary>
        public IEnumerable<KeyValuePair<string, VaultItemData>> GetLeftDisplayItems(bool allow_online)
        {
            return GetDisplayItems(allow_online).Where(x => x.Value.HasFlag(VaultItemDataFlags.LeftColumn));
        }

        public IEnumerable<KeyValuePair<string, VaultItemData>> GetRightDisplayItems(bool allow_online)
        {
            return GetDisplayItems(allow_online).Where(x => !x.Value.HasFlag(VaultItemDataFlags.LeftColumn));
        }

        private IEnumerable<KeyValuePair<string, VaultItemData>> GetDisplayItems(bool allow_online)
        {
            return Values.Where(x => !x.Value.HasFlag(VaultItemDataFlags.IsNotShown)
                && (allow_online || !x.Value.HasFlag(VaultItemDataFlags.IsOnlineOnlyContent)));
        }
    }
}
