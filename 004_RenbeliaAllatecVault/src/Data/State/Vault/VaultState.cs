/*
 * Keeps the vault's stored item descriptions and a cache of unlocked item data, matched mostly by
 * item Id. LoadFromVault is where data gets unlocked: it finds the single description with the Id,
 * calls the chosen unlock's GetData with the password, and caches the result when asked to or when
 * no password is given. GetItemData and UpdateItemPassword use that cache, Store and RestoreItem
 * add descriptions and preload some items, and ViewItems merges cached and stored descriptions for
 * display. Several lookups throw a plain Exception when an Id is missing or appears twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Renbelia;
using Renbelia.Allatec.Vault.Data.State.Recovery;

namespace Renbelia.Allatec.Vault.Data.State.Vault
{
    public class VaultState
    {
        public enum ExportParseError
        {
            none,
            failed_to_parse,
            wrong_password
        }


        /// <summary>
        /// Unlocks every stored item with the same unlock type and password and caches each one. An
        /// exception from LoadFromVault ends the loop, leaving the earlier items already cached.
        /// </summary>
        public void LoadFor(Data.State.Recovery.VaultItemUnlock.VaultItemUnlockType unlock = VaultItemUnlock.VaultItemUnlockType.password, string password = null)
        {
            foreach (VaultItemDescription item in _vault)
            {
                LoadFromVault(item, unlock, password, true);
            }
        }

        /// <summary>
        /// A cached entry with the same Id is returned without looking at the unlock type or
        /// password. Only on a miss is the item unlocked, and it is cached only when keep_loaded is
        /// true or the password is null.
        /// </summary>
        public VaultItem GetItemData(VaultItemDescription item, VaultItemUnlock.VaultItemUnlockType unlock = VaultItemUnlock.VaultItemUnlockType.password, string password = null, bool keep_loaded = false)
        {
            foreach (VaultItem loaded in _loaded)
            {
                if (loaded.Description.Id == item.Id)
                {
                    return loaded;
                }
            }

            // If we get here, the Item has not been loaded.
            return LoadFromVault(item, unlock, password, keep_loaded);
        }

        /// <summary>
        /// Used by UnloadItem; matches by Id and throws when nothing is cached for it.
        /// </summary>
        private VaultItem GetLoadedItem(VaultItemDescription item)
        {
            foreach (VaultItem loaded in _loaded)
            {
                if (loaded.Description.Id == item.Id)
                {
                    return loaded;
                }
            }

            throw new Exception("Given item is not loaded.");
        }

        /// <summary>
        /// Exactly one stored description must match the Id, or it throws. The unlocked data gets
        /// the passed description attached, not the stored one. Caching replaces an earlier entry
        /// with the same Id instead of adding a second.
        /// </summary>
        public VaultItem LoadFromVault(VaultItemDescription item, VaultItemUnlock.VaultItemUnlockType unlock, string? password = null, bool keep_loaded = false)
        {
            List<VaultItemDescription> found_items = _vault.Where(vi => vi.Id == item.Id).ToList();
            if (found_items.Count == 0)
            {
                throw new Exception("Item with given description not found.");
            }
            if (found_items.Count > 1)
            {
                throw new Exception("Internal error, multiple vault items with same id.");
            }

            VaultItem loaded_item = found_items.First().Unlocks[unlock].GetData(password);

            loaded_item.Description = item;

            if(keep_loaded || password == null) { 
                // If we're going to keep the item loaded, or no password is given, we should try to load it as permanent. 

                List<VaultItem> loaded_items = _loaded.Where(l => l.Description.Id == item.Id).ToList();
                if (loaded_items.Count > 1)
                {
                    throw new Exception("Internal error, multiple loaded items with the same id.");
                }
                if (loaded_items.Any())
                {
                    _loaded.Remove(loaded_items.First());
                }

                _loaded.Add(loaded_item);
            }

            return loaded_item;
        }
        

        /// <summary>
        /// Unload the item (Discard changes)
        /// </summary>
        public VaultItem UnloadItem(VaultItemDescription item)
        {
            // The removed data is returned, so the caller can still read it after it leaves the
            // cache.
            VaultItem loaded_item = GetLoadedItem(item);

            _loaded.Remove(loaded_item);
            return loaded_item;
        }

        public VaultItemDescription GetItem(string item_id)
        {
            List<VaultItemDescription> descriptions = _vault.Where(vi => vi.Id == item_id).ToList();
            if (descriptions.Count == 0)
            {
                throw new Exception("Item not found.");
            }
            if (descriptions.Count > 1)
            {
                throw new Exception("Internal error, multiple vault items with the same id.");
            }

            return descriptions.First();
        }

        public void UpdateItemPassword(VaultItemDescription item, VaultItemUnlock.VaultItemUnlockType unlock, string password = null)
        {
            if (!IsItemLoaded(item))
            {
                // Cant have passwords on non-loaded items.
                throw new Exception("Item must be loaded before setting the password.");
            }

            // Since the item is loaded, this returns the cached entry whatever unlock type is
            // passed.
            VaultItem loaded_item = GetItemData(item, VaultItemUnlock.VaultItemUnlockType.password);

            // Changes the unlock on the passed description, not necessarily the object in the
            // vault list, using the loaded data and the new password.
            item.Unlocks[unlock].UpdatePassword(loaded_item, password);
        }

        /// <summary>
        /// Without overwrite, a contained item gives item_already_exists and nothing changes. With
        /// overwrite, entries with its Id are replaced and the response is overwrote. Any other
        /// item gets SetId and the response saved_as_new. ContainsItem here compares descriptions
        /// with ==.
        /// </summary>
        public VaultStoreResponse Store(VaultItemDescription item, string? password = null, bool overwrite = false)
        {
            bool overwrote = false;
            if (item.Id != null && ContainsItem(item))
            {
                if (overwrite == false)
                {

                    return new VaultStoreResponse()
                    {
                        Response = VaultStoreResponse.ResponseType.item_already_exists
                    };
                }
                else
                {
                    // The entries with its Id are removed before the Add below, so the vault holds
                    // the item only once, also when it was loaded as another object.
                    _vault.RemoveAll(v => v.Id == item.Id);
                    overwrote = true;
                }
            }
            else
            {
                // Only set id if it doesn't already have one.
                // No use overwriting the Id when it's just an overwrite.
                item.SetId();
            }

            _vault.Add(item);

            // When the password unlock still uses its default password, the item is unlocked with
            // the given password and cached, replacing any older cached entry with its Id.
            if (item.Unlocks[VaultItemUnlock.VaultItemUnlockType.password].IsUsingDefaultPassword)
            {
                LoadFromVault(item, VaultItemUnlock.VaultItemUnlockType.password, password, true);
            }

            return new VaultStoreResponse()
            {
                Response = overwrote ? VaultStoreResponse.ResponseType.overwrote : VaultStoreResponse.ResponseType.saved_as_new
            };
        }


        /// <summary>
        /// Compares descriptions with ==, not by Id as GetItemData and UnloadItem do.
        /// </summary>
        public bool IsItemLoaded(VaultItemDescription item)
        {
            foreach (VaultItem loaded_item in _loaded)
            {
                if (loaded_item.Description == item)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stored descriptions; the lookups here throw when they find more than one with an Id.
        /// </summary>
        internal List<VaultItemDescription> _vault { get; set; } = new List<VaultItemDescription>();
        /// <summary>
        /// Unlocked item data; LoadFromVault replaces an entry with the same Id rather than adding
        /// a second one.
        /// </summary>
        public List<VaultItem> _loaded { get; set; } = new List<VaultItem>();

        /// <summary>
        /// Merge
        /// </summary>
        public List<VaultItemDescription> ViewItems(BetterLists.VirtualFolder<string> in_folder = null)
        {
            HashSet<string> loaded_ids = new HashSet<string>();
            List<VaultItemDescription> summary = new List<VaultItemDescription>();

            foreach (VaultItem item in _loaded)
            {
                if(in_folder == null || in_folder.ContainsItem(item.Description.Id)) { 
                    loaded_ids.Add(item.Description.Id);
                    summary.Add(item.Description);
                }
            }

            foreach (VaultItemDescription item in _vault)
            {
                if (in_folder == null || in_folder.ContainsItem(item.Id)) { 
                    if (!loaded_ids.Contains(item.Id))
                    {
                        summary.Add(item);
                    }
                }
            }

            return summary.OrderBy(o => o.Name).ToList();
        }

        /// <summary>
        /// Matches stored descriptions by Id only, unlike the overload below.
        /// </summary>
        public bool ContainsItem(string item)
        {
            return _vault.Where(x => x.Id == item).Any();
        }

        /// <summary>
        /// Compares with == against cached descriptions and then stored ones.
        /// </summary>
        public bool ContainsItem(VaultItemDescription item)
        {
            return _loaded.Where(l => l.Description == item).Any()
                || _vault.Where(v => v == item).Any();
        }

        /// <summary>
        /// Deletes an item, unloads if loaded, removes from vault, does NOT send it to trash.
        /// No confirmation is asked in OnDelete, always remember to alert the user that the item will be deleted permanently.
        /// </summary>
        /// <param name="item"></param>
        public void DeleteItem(VaultItemDescription item)
        {
            List<VaultItem> loaded = new List<VaultItem>();
            foreach (VaultItem loaded_item in _loaded)
            {
                if (loaded_item.Description.Id == item.Id)
                {
                    loaded.Add(loaded_item);
                }
            }


            List<VaultItemDescription> existing = new List<VaultItemDescription>();
            foreach (VaultItemDescription item_description in _vault)
            {
                if (item_description.Id == item.Id)
                {
                    existing.Add(item_description);
                }
            }

            foreach (VaultItem item_data in loaded)
            {
                _loaded.Remove(item_data);
            }
            foreach (VaultItemDescription item_description in existing)
            {
                _vault.Remove(item_description);
            }
        }

        /// <summary>
        /// Throws if the Id is already stored. An item without a password is unlocked with a null
        /// password, which also keeps it cached.
        /// </summary>
        public void RestoreItem(VaultItemDescription item)
        {
            foreach (VaultItemDescription vault_item in _vault)
            {
                if (vault_item.Id == item.Id)
                {
                    throw new Exception("Internal error, item to be restored already exists.");
                }
            }

            _vault.Add(item);

            if (!item.HasPassword)
            {
                // If the item is not password protected it should automatically be kept loaded.
                LoadFromVault(item, VaultItemUnlock.VaultItemUnlockType.password, null, true);
            }
        }
    }
}
