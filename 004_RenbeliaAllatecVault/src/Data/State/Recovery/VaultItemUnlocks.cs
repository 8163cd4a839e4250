/*
 * Holds the unlocks for one vault item, at most one per concrete unlock class, which Add enforces.
 * Lookups go either by the Type enum, through the indexer, or by runtime class, through Get,
 * ContainsType and RemoveType. Update pushes one VaultItem into every unlock so that each can
 * reopen the same data.
 */
using System.Runtime.Serialization;
using Renbelia.Allatec.Vault.Data.State.Vault;
using static Renbelia.Allatec.Vault.Data.State.Recovery.VaultItemUnlock;

namespace Renbelia.Allatec.Vault.Data.State.Recovery
{
    [DataContract]
    public class VaultItemUnlocks
    {
        [DataMember]
        private List<VaultItemUnlock> unlocks { get; set; } = new();
        public int Count => unlocks.Count;

        /// <summary>
        /// Returns the first unlock whose Type matches, or null when none does, because the
        /// exception from First is swallowed. Remove(type) passes that null on to List.Remove,
        /// which then returns false.
        /// </summary>
        public VaultItemUnlock this[VaultItemUnlockType index]
        {
            get
            {
                try
                {
                    return unlocks.Where(x => x.Type == index).First();
                }
                catch (Exception) { }

                return null!;
            }
        }

        public void Clear() => unlocks.Clear();

        public bool Contains(VaultItemUnlockType type) => unlocks.Where(x => x.Type == type).Any();
        public bool Contains(VaultItemUnlock item) => unlocks.Contains(item);

        public bool Remove(VaultItemUnlockType type) =>  Remove(this[type]);
        public bool Remove(VaultItemUnlock item) => unlocks.Remove(item);

        public IEnumerable<VaultItemUnlock> View() => unlocks.AsEnumerable();
        public bool Any() => unlocks.Any();
        /// <summary>
        /// Matches the exact runtime class, not subclasses, and throws from First when no unlock of
        /// that class is present.
        /// </summary>
        public T Get<T>() where T : VaultItemUnlock => (T)unlocks.Where(x => x.GetType() == typeof(T)).First();

        public VaultItemUnlocks Clone()
        {
            // Each copy gets its own unlock objects through VaultItemUnlock.Clone, so changing a
            // clone's mailbox leaves this set untouched.
            var new_item = new VaultItemUnlocks();
            foreach (var item in unlocks)
                new_item.unlocks.Add(item.Clone());
            return new_item;
        }

        /// <summary>
        /// Duplicates are judged by runtime class. Adding a second unlock of the same class throws
        /// and leaves the list unchanged.
        /// </summary>
        public void Add(VaultItemUnlock r)
        {
            foreach (var item in unlocks)
            {
                if (item.GetType() == r.GetType())
                    throw new Exception($"Internal error, vault item already has a recovery of type {r.GetType()}.");
            }

            unlocks.Add(r);
        }

        public void Update(VaultItem item)
        {
            foreach (var recovery in unlocks)
            {
                recovery.SetData(item);
            }
        }

        public bool ContainsType(Type t)
        {
            foreach (var item in unlocks)
                if (item.GetType() == t)
                    return true;
            return false;
        }
        /// <summary>
        /// Removes only the first match and returns at once, which also stops the foreach from
        /// going on over the list it just changed.
        /// </summary>
        public bool RemoveType(Type t)
        {
            foreach (var item in unlocks)
            {
                if (item.GetType() == t)
                {
                    unlocks.Remove(item);
                    return true;
                }
            }

            return false;
        }
    }
}
