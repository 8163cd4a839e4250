/*
 * Holds the ids of vault items or folders marked by a copy or cut, plus the vault id, and later
 * turns them into paste targets. It carries one kind at a time: copying items nulls the folder ids
 * and copying folders nulls the item ids. Each Cut overload runs the matching Copy and then swaps
 * the flags. The paste methods look each stored id up under a given base folder, drop entries that
 * cannot or need not move, and return pairs for the caller to act on. They throw when the
 * clipboard holds the other kind.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using System.Linq;

namespace Renbelia.Allatec.Vault.Shared.Services;

public class VaultClipboard
{
    private string vault_id;
    /// <summary>
    /// Null means no items are held; a non-null array is never empty, because Copy rejects empty
    /// input before assigning.
    /// </summary>
    private string[] item_ids;
    private string[] folder_ids;

    public bool IsCopy { get; private set; }
    public bool IsCut { get; private set; }
    public bool ContainsAny => (ContainsItems || ContainsFolders);
    public bool ContainsItems => item_ids != null;
    public bool ContainsFolders => folder_ids != null;

    public void Cut(VirtualFolder<string> folder, VaultProfile vault)
    {
        // Reuses Copy to capture the ids, then marks the contents as cut instead of copied.
        Copy(folder, vault);

        IsCut = true;
        IsCopy = false;
    }

    public void Cut(IEnumerable<VirtualFolder<string>> folders, VaultProfile vault)
    {
        Copy(folders, vault);

        IsCut = true;
        IsCopy = false;
    }

    public void Cut(VaultItemDescription item, VaultProfile vault)
    {
        Copy(item, vault);

        IsCut = true;
        IsCopy = false;
    }

    public void Cut(IEnumerable<VaultItemDescription> items, VaultProfile vault)
    {
        Copy(items, vault);

        IsCut = true;
        IsCopy = false;
    }

    public void Copy(VirtualFolder<string> folder, VaultProfile vault)
    {
        Copy(new VirtualFolder<string>[] { folder }, vault);
    }

    public void Copy(IEnumerable<VirtualFolder<string>> folders, VaultProfile vault)
    {
        IsCut = false;
        IsCopy = true;

        // Any and the later Select each enumerate the sequence, so a lazily built sequence is
        // evaluated twice.
        if (!folders.Any())
        {
            throw new Exception("Empty collection passed to vault clipboard.");
        }

        // Nulling the item ids keeps the one-kind rule: after this, ContainsItems is false.
        item_ids = null;
        folder_ids = folders.Select(x => x.Id).ToArray();
        vault_id = vault.Id;
    }

    public void Copy(VaultItemDescription item, VaultProfile vault)
    {
        Copy(new VaultItemDescription[] { item }, vault);
    }

    public void Copy(IEnumerable<VaultItemDescription> items, VaultProfile vault)
    {
        IsCut = false;
        IsCopy = true;

        if (!items.Any())
        {
            throw new Exception("Empty collection passed to vault clipboard.");
        }

        item_ids = items.Select(x => x.Id).ToArray();
        folder_ids = null;
        vault_id = vault.Id;
    }

    public void Clear()
    {
        vault_id = null;
        item_ids = null;
        folder_ids = null;
        IsCopy = false;
        IsCut = false;
    }

    public bool IsCutting(VaultItemDescription item) => IsCut && Contains(item);
    public bool IsCutting(VirtualFolder<string> folder) => IsCut && Contains(folder);

    /// <summary>
    /// Linear scan of the id array; false whenever only folders are held.
    /// </summary>
    public bool Contains(VaultItemDescription item) => ContainsItems && item_ids.Where(x => x == item.Id).Any();
    public bool Contains(VirtualFolder<string> folder) => ContainsFolders && folder_ids.Where(x => x == folder.Id).Any();

    /// <summary>
    /// Throws rather than returning an empty sequence, so callers check ContainsItems first.
    /// </summary>
    public IEnumerable<string> ViewItemIds()
    {
        if (ContainsItems) return item_ids.AsEnumerable();
        throw new Exception("There are no items on the clipboard.");
    }

    public IEnumerable<string> ViewFolderIds()
    {
        if (ContainsFolders) return folder_ids.AsEnumerable();
        throw new Exception("There are no folders on the clipboard.");
    }

    /// <summary>
    /// Returns (folder, item id) pairs for items to move into destination. Each stored id is
    /// searched in base_.ViewAllItemsWithFolders, and the first match wins. Ids not found, items
    /// already in destination, and items whose base category is set and differs from a set category
    /// are left out. Example: ids a and b, with a already in destination, yield only b's pair.
    /// </summary>
    public List<Tuple<VirtualFolder<string>, string>> GetPasteItemTargets(VirtualFolder<string> base_, VirtualFolder<string> destination, VaultCategory? category)
    {
        if (!ContainsItems)
        {
            throw new Exception("Clipboard does not contain any vault items.");
        }

        var targets = new List<Tuple<VirtualFolder<string>, string>>();

        foreach (var item in ViewItemIds())
        {
            Tuple<VirtualFolder<string>, string> target = null;

            foreach (var tuple in base_.ViewAllItemsWithFolders())
            {
                if (tuple.Item2 == item)
                {
                    target = tuple;
                    break;
                }
            }

            // Reference comparison: the folder holding the item must be a different instance from
            // destination.
            if (target != null && target.Item1 != destination)
            {
                var cat = VaultFileSystem.GetBaseCategory(base_, target.Item1);
                // A null on either side turns the category filter off for this entry.
                if (cat != null && category != null && cat != category)
                {
                    continue;
                }

                targets.Add(target);
            }
        }

        return targets;
    }

    /// <summary>
    /// Returns the pairs from GetFolderFromIdRecursive for folders that may move into destination.
    /// The first element must allow adding or removing items. The folder must be neither
    /// destination nor hold it anywhere below. The category filter works as it does for items.
    /// </summary>
    public List<Tuple<VirtualFolder<string>, VirtualFolder<string>>> GetPasteFolderTargets(VirtualFolder<string> base_, VirtualFolder<string> destination, VaultCategory? category)
    {
        if (!ContainsFolders)
        {
            throw new Exception("Clipboard does not contain any folders.");
        }

        var targets = new List<Tuple<VirtualFolder<string>, VirtualFolder<string>>>();

        foreach (var folder in ViewFolderIds())
        {
            var target = base_.GetFolderFromIdRecursive(folder);

            // The ContainsFolderRecursive check skips a folder whose subtree holds destination.
            if (target.Item1.CanAddOrRemoveItems && target.Item2 != destination && !target.Item2.ContainsFolderRecursive(destination))
            {
                var cat = VaultFileSystem.GetBaseCategory(base_, target.Item2);
                if (cat != null && category != null && cat != category)
                {
                    continue;
                }

                targets.Add(target);
            }
        }

        return targets;
    }
}
