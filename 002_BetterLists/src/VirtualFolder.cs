/*
 * Builds a tree of named folders, each holding a list of T items and a list of subfolders. Each
 * folder gets a random 64-character alphanumeric Id when created. Names only have to be unique
 * among siblings, which AddFolder enforces, while Id-based searches cover the whole tree.
 * Recursive methods search depth-first: they check a folder's own contents, then descend into
 * subfolders in list order. CanAddOrRemoveItems gates adding and removing both items and
 * subfolders, except in SearchAndRemoveItem and when AddItem is called with override_.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BetterLists
{
    [DataContract]
    public class VirtualFolder<T>
    {
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Id lookups return the first match found depth-first.
        /// </summary>
        [DataMember]
        public string Id { get; private set; } = new CryptoRandom().GetAlphaNumeric(64);

        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Icon { get; set; }

        public bool ContainsAny => ContainsAnyFolders || ContainsAnyItems;
        public bool ContainsAnyFolders => folders.Any();
        public bool ContainsAnyItems => items.Any();

        [DataMember]
        public bool CanModifyFolder { get; set; } = true;
        [DataMember]
        public bool CanAddOrRemoveItems { get; set; } = true;
        [DataMember]
        private List<VirtualFolder<T>> folders { get; set; } = new List<VirtualFolder<T>>();
        [DataMember]
        private List<T> items { get; set; } = new List<T>();

        /// <summary>
        /// Returns the first direct subfolder with this name. If there is none, First throws, that
        /// exception is swallowed, and a bare Exception is thrown instead; GetFolderByName returns
        /// null in that case.
        /// </summary>
        public VirtualFolder<T> this[string folder_name]
        {
            get
            {
                try
                {
                    return folders
                            .Where(x => x.Name == folder_name)
                            .First();
                }
                catch (Exception)
                {
                }
                throw new Exception();
            }
        }

        // Warning: This is a reference
        public IEnumerable<VirtualFolder<T>> ViewFolders() => folders.AsEnumerable();
        /// <summary>
        /// Like ViewFolders, this exposes the live item list.
        /// </summary>
        public IEnumerable<T> ViewItems() => items.AsEnumerable();
        /// <summary>
        /// Lazily yields this folder's items paired with this folder, then recurses into each
        /// subfolder in order. Example: root holds item a and child C holds item b, giving (root,
        /// a) then (C, b). The tree is read as iteration proceeds.
        /// </summary>
        public IEnumerable<Tuple<VirtualFolder<T>, T>> ViewAllItemsWithFolders()
        {
            foreach (var it in items)
            {
                yield return new Tuple<VirtualFolder<T>, T>(this, it);
            }
            foreach (var it in folders)
            {
                foreach (var it2 in it.ViewAllItemsWithFolders())
                {
                    yield return it2;
                }
            }
        }

        /// <summary>
        /// Indexes are positions in the folders list, counting from 0.
        /// </summary>
        public IEnumerable<Tuple<int, VirtualFolder<T>>> ViewFoldersWithIndexes()
        {
            int i = 0;
            foreach (var it in ViewFolders())
            {
                yield return new Tuple<int, VirtualFolder<T>>(i++, it);
            }
        }

        /// <summary>
        /// VirtualFolder does not override Equals, so this matches by reference, not by name or Id.
        /// </summary>
        public bool ContainsFolder(VirtualFolder<T> folder) => folders.Contains(folder);
        public bool ContainsFolderName(string name) => folders.Where(x => x.Name == name).Any();
        /// <summary>
        /// Looks through descendants only; a folder is not counted as containing itself.
        /// </summary>
        public bool ContainsFolderRecursive(VirtualFolder<T> folder)
        {
            if (ContainsFolder(folder))
            {
                return true;
            }

            foreach (var it in folders)
            {
                if (it.ContainsFolderRecursive(folder))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses T's Equals, so value types and types with overridden Equals match by value.
        /// </summary>
        public bool ContainsItem(T item) => items.Contains(item);
        public bool ContainsItemRecursive(T item)
        {
            if (items.Contains(item))
            {
                return true;
            }

            foreach (var it in folders)
            {
                if (it.ContainsItemRecursive(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks CanAddOrRemoveItems, not CanModifyFolder. Name clashes are checked only among
        /// direct children, and the folder is not checked for already sitting elsewhere in the
        /// tree.
        /// </summary>
        public void AddFolder(VirtualFolder<T> folder)
        {
            if (!CanAddOrRemoveItems)
            {
                throw new Exception("Adding items to this folder is not enabled.");
            }

            if (folders.Where(x => x.Name == folder.Name).Any())
            {
                throw new Exception("Folder already contains a folder of this name.");
            }

            folders.Add(folder);
        }

        /// <summary>
        /// Walks the path one name at a time, descending into an existing child or creating one.
        /// Example: path ["a", "b"] where root has "a" but "a" has no "b" creates b under a and
        /// returns it. An empty path returns this. If a folder on the way forbids adding, the throw
        /// leaves folders created earlier in place.
        /// </summary>
        public VirtualFolder<T> AddFolder(IEnumerable<string> path)
        {
            VirtualFolder<T> next = this;
            foreach (var item in path)
            {
                if (next.ContainsFolderName(item))
                {
                    next = next[item];
                }
                else
                {
                    next.AddFolder(new VirtualFolder<T>()
                    {
                        Name = item
                    });
                    next = next[item];
                }
            }
            return next;
        }

        /// <summary>
        /// Returns null when no direct child has the name.
        /// </summary>
        public VirtualFolder<T> GetFolderByName(string name)
        => folders
                .Where(x => x.Name == name)
                .FirstOrDefault();

        /// <summary>
        /// Removes by reference, looking among direct children only.
        /// </summary>
        public void RemoveFolder(VirtualFolder<T> folder)
        {
            if (!CanAddOrRemoveItems)
            {
                throw new Exception("Removing items from this folder is not enabled.");
            }

            if (!folders.Contains(folder))
            {
                throw new Exception("Folder does not contain folder.");
            }

            folders.Remove(folder);
        }

        /// <summary>
        /// override_ bypasses only the permission flag; the duplicate check still applies.
        /// </summary>
        public void AddItem(T id, bool override_ = false)
        {
            if (!CanAddOrRemoveItems && !override_)
            {
                throw new Exception("Adding items to this folder is not enabled.");
            }

            if (items.Contains(id))
            {
                throw new Exception("Vault item already exists in folder.");
            }

            items.Add(id);
        }

        public void RemoveItem(T id)
        {
            if (!CanAddOrRemoveItems)
            {
                throw new Exception("Removing items from this folder is not enabled.");
            }

            if (!items.Contains(id))
            {
                throw new Exception("Folder does not contain item.");
            }

            items.Remove(id);
        }

        /// <summary>
        /// Ignores the permission flags and removes only the first occurrence found depth-first,
        /// then stops.
        /// </summary>
        public bool SearchAndRemoveItem(T item)
        {
            if (items.Remove(item))
            {
                return true;
            }

            foreach (var it in folders)
            {
                if (it.SearchAndRemoveItem(item))
                {
                    return true;
                }
            }

            return false;
        }

        // Returns the folder and its parent
        public Tuple<VirtualFolder<T>, VirtualFolder<T>> GetFolderFromIdRecursive(string id)
        => _GetFolderFromIdRecursive(id, null);

        /// <summary>
        /// Item1 is the parent and Item2 the folder whose Id matches. Item1 is null when the
        /// starting folder itself matches. Returns null if nothing in this subtree has the id.
        /// </summary>
        private Tuple<VirtualFolder<T>, VirtualFolder<T>> _GetFolderFromIdRecursive(string id, VirtualFolder<T> base_folder)
        {
            if (this.Id == id)
            {
                return new Tuple<VirtualFolder<T>, VirtualFolder<T>>(base_folder, this);
            }

            foreach (var it in folders)
            {
                var sr = it._GetFolderFromIdRecursive(id, this);
                if (sr is not null)
                {
                    return sr;
                }
            }

            return null;
        }

        /// <summary>
        /// Lists folders from base_folder down to this, both ends included; for example base, then
        /// A, then this. Returns null if this is not under base_folder.
        /// </summary>
        public List<VirtualFolder<T>> GetFolderPath(VirtualFolder<T> base_folder)
        => GetFolderPath(base_folder, this.Id);

        private static List<VirtualFolder<T>> GetFolderPath(VirtualFolder<T> base_folder, string search_id)
        {
            if (base_folder.Id == search_id)
            {
                return new List<VirtualFolder<T>>()
                {
                    base_folder
                };
            }

            VirtualFolder<T> r = base_folder.folders
                                .Where(x => search_id == x.Id)
                                .FirstOrDefault();
            if (r is not null)
            {
                return new List<VirtualFolder<T>>()
                {
                    base_folder, r
                };
            }

            // Each level that finds the target below it inserts itself at the front, so the list
            // reads from root downward.
            foreach (var it in base_folder.folders)
            {
                var r2 = GetFolderPath(it, search_id);
                if (r2 is not null)
                {
                    r2.Insert(0, base_folder);
                    return r2;
                }
            }

            return null;
        }

        /// <summary>
        /// False when this is base_folder itself or is not found beneath it.
        /// </summary>
        public bool HasParentFolder(VirtualFolder<T> base_folder)
        => this.GetParentFolder(base_folder) is not null;

        public VirtualFolder<T> GetParentFolder(VirtualFolder<T> base_folder)
        => GetParentFolder(base_folder, this.Id);

        /// <summary>
        /// Returns the folder whose direct children include search_id, checking the children before
        /// descending. The top-level base_folder's own Id is never matched.
        /// </summary>
        private static VirtualFolder<T> GetParentFolder(VirtualFolder<T> base_folder, string search_id)
        {
            if (base_folder.folders
                .Where(x => search_id == x.Id)
                .Any())
            {
                return base_folder;
            }

            foreach (var it in base_folder.folders)
            {
                var r = GetParentFolder(it, search_id);
                if (r is not null)
                {
                    return r;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns Name, which is null until set.
        /// </summary>
        public override string ToString() => Name;
    }
}
