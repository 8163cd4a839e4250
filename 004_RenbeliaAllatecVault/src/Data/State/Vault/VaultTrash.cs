/*
 * Holds trashed item descriptions, each paired with the local time it was added, in order of
 * addition, until they are removed one by one or all at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renbelia.Allatec.Vault.Data.State.Vault
{
    public class VaultTrash
    {
        private List<Tuple<DateTime, VaultItemDescription>> trash = new List<Tuple<DateTime, VaultItemDescription>>();

        public void AddItem(VaultItemDescription item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // DateTime.Now is local time. The same item can be added twice, after which RemoveItem
            // throws for it.
            trash.Add(new Tuple<DateTime, VaultItemDescription>(DateTime.Now, item));
        }

        public List<Tuple<DateTime, VaultItemDescription>> ViewTrash()
        {
            // Returns a new list, so callers cannot change the trash through it; the tuples inside
            // are shared but immutable.
            return new List<Tuple<DateTime, VaultItemDescription>>(trash);
        }

        /// <summary>
        /// Matches with ==. It throws when the item is absent and also when more than one entry
        /// holds it, leaving the trash unchanged in both cases.
        /// </summary>
        public void RemoveItem(VaultItemDescription item)
        {
            List<Tuple<DateTime, VaultItemDescription>> matching_tuples = new List<Tuple<DateTime, VaultItemDescription>>();
            foreach (Tuple<DateTime, VaultItemDescription> tuple in trash)
            {
                if (tuple.Item2 == item)
                {
                    matching_tuples.Add(tuple);
                }
            }

            if (matching_tuples.Count == 0)
            {
                throw new Exception("Given item not found.");
            }
            if (matching_tuples.Count > 1)
            {
                throw new Exception("Internal error.");
            }

            trash.Remove(matching_tuples.First());
        }

        public void Empty()
        {
            trash.Clear();
        }
    }
}
