using BetterLists;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.EncryptedFiles
{
    /// <summary>
    /// Encrypts and stores encrypted files directly into a folder directory in
    /// the local device.
    /// </summary>
    public class EncryptedFileRegistry
    {
        /// <summary>
        /// Files are named by their decimal index inside root; trashed files are indexed separately
        /// inside root/trash.
        /// </summary>
        private string root;
        private long current_index;
        private long current_trash_index;
        private string trash_root { get => Path.Combine(root, "trash"); }

        private Dictionary<long, byte[]> file_hashes = new Dictionary<long, byte[]>();
        private Dictionary<long, byte[]> trash_hashes = new Dictionary<long, byte[]>();
        /// <summary>
        /// Creates a file registry using the specified root path directory.
        /// </summary>
        /// <param name="root">Root folder path for the file registry.</param>
        public EncryptedFileRegistry(string root)
        {
            this.root = root;
            if (!System.IO.Directory.Exists(root))
            {
                System.IO.Directory.CreateDirectory(root);
            }
            // Trash from an earlier run is deleted on construction, so trashed files can only be
            // restored within the same instance.
            if (System.IO.Directory.Exists(trash_root))
            {
                System.IO.Directory.Delete(trash_root, true);
            }
            if (!System.IO.Directory.Exists(trash_root))
            {
                System.IO.Directory.CreateDirectory(trash_root);
            }
            var paths = System.IO.Directory.EnumerateFiles(root);
            foreach (var path in paths)
            {
                var indexString = System.IO.Path.GetFileName(path);
                // Only files whose names parse as a long are registered; other files are ignored.
                if (long.TryParse(indexString, out long index))
                {
                    var hmac = AesThenHmacFiles.GetEncryptedHmac(path);
                    file_hashes.Add(index, hmac);
                }
            }
            if (file_hashes.Any())
            {
                // Indexes continue past the highest one found, for example files 0, 3 and 7 give a
                // next index of 8. With no files it stays 0.
                current_index = file_hashes.Keys.Max() + 1;
            }
        }
        /// <summary>
        /// Gets a path in the local device to decrypt and restore the encrypted file.
        /// </summary>
        /// <param name="hmac">Hmac of the file to be decrypted.</param>
        /// <returns>The path to decrypt and save the file to.</returns>
        /// <exception cref="Exception"></exception>
        public string GetEncryptedFilePath(byte[] hmac)
        {
            var kvp = file_hashes
                .Where(x => x.Value.SequenceEqual(hmac))
                .FirstOrDefault();

            if (kvp.Value == null)
            {
                throw new Exception("Failed to identify encrypted file.");
            }
            var path = Path.Combine(root, kvp.Key.ToString());
            if (!System.IO.File.Exists(path))
            {
                throw new Exception("Failed to locate encrypted file.");
            }
            return path;
        }
        /// <summary>
        /// Encrypts and adds an open file stream of the encrypted file.
        /// </summary>
        /// <param name="file">Open file stream of the encrypted file.</param>
        /// <param name="hmac">Hmac of the file.</param>
        /// <returns>The key for decrypting the file.</returns>
        /// <exception cref="Exception"></exception>
        public async Task<byte[]> Add(System.IO.Stream file, byte[] hmac)
        {
            // The caller's 32 byte buffer is overwritten with the stored HMAC and is also stored
            // by reference.
            if (hmac == null || hmac.Length != 32)
            {
                throw new Exception("A byte array of 32 length must be provided.");
            }
            // The file is written to disk before it is registered in file_hashes.
            var key = await AesThenHmacFiles
                .Encrypt(file, Path.Combine(root, current_index.ToString()));
            
            AesThenHmacFiles
                .GetEncryptedHmac(Path.Combine(root, current_index.ToString()))
                .CopyTo(new Span<byte>(hmac));

            file_hashes.Add(current_index, hmac);
            current_index++;
            return key;
        }
        /// <summary>
        /// Imports an encrypted file into the encrypted file registry.
        /// </summary>
        /// <param name="path">Path to the source file.</param>
        /// <param name="move">Move or copy the source file.</param>
        public void Import(string path, bool move)
        {
            // The HMAC is read from the source file before it is moved or copied, so the source
            // must exist.
            var hmac = AesThenHmacFiles.GetEncryptedHmac(path);
            file_hashes.Add(current_index, hmac);
            current_index++;
            // The file goes under the index just added, also when an earlier file has the same
            // HMAC.
            var dest_path = Path.Combine(root, (current_index - 1).ToString());

            if (move)
            {
                System.IO.File.Move(path, dest_path);
            }
            else
            {
                System.IO.File.Copy(path, dest_path);
            }
        }
        /// <summary>
        /// Decrypts and exports an item from the encrypted file registry.
        /// </summary>
        /// <param name="input">Open file stream of the generated encrypted file, given the hmac.</param>
        /// <param name="hmac">Hmac of the encrypted file.</param>
        /// <param name="key">Corresponding decryption key.</param>
        /// <param name="output_path">The save path of the decrypted file.</param>
        /// <exception cref="Exception"></exception>
        public async Task Export(System.IO.Stream input, byte[] hmac, byte[] key, string output_path)
        {
            if (hmac == null || hmac.Length != 32)
            {
                throw new Exception("A byte array of 32 length must be provided.");
            }
            var kvp = file_hashes
                .Where(x => x.Value.SequenceEqual(hmac))
                .FirstOrDefault();

            // An unmatched lookup yields a default pair whose Value is null.
            if (kvp.Value == null)
            {
                throw new Exception("Failed to export entry.");
            }

            var target_path = Path.Combine(root, kvp.Key.ToString());
            if (!System.IO.File.Exists(target_path))
            {
                throw new Exception("Internal error exporting item.");
            }

            // The input stream is decrypted, not the registry file itself; the registry path is
            // only checked for existence.
            await AesThenHmacFiles
                .Decrypt(input, output_path, key);
        }
        /// <summary>
        /// Deletes a file in the registry, given its index.
        /// Defaults to using the recycle bin. Set use_trash to false
        /// if you would like to force deletion, instead of moving
        /// the file to the trash directory.
        /// </summary>
        /// <param name="index">The index of the file to be deleted.</param>
        /// <param name="use_trash">
        /// If true, uses the recycle bin.
        /// </param>
        /// <returns>True if successfully found.</returns>
        public bool TryDelete(long index, bool use_trash = true)
        {
            // Returns false for an unknown index without touching the disk.
            return file_hashes.TryGetValue(index, out var hmac) && TryDelete(hmac, use_trash);
        }
        /// <summary>
        /// Deletes a file in the registry, given its hmac.
        /// Defaults to using the recycle bin. Set use_trash to false
        /// if you would like to force deletion, instead of moving
        /// the file to the trash directory.
        /// </summary>
        /// <param name="hmac">The hmac of the file to be deleted.</param>
        /// <param name="use_trash">
        /// If true, uses the recycle bin.
        /// </param>
        /// <returns>True if successfully found.</returns>
        /// <exception cref="Exception"></exception>
        public bool TryDelete(byte[] hmac, bool use_trash = true)
        {
            var kvp = file_hashes
                .Where(x => x.Value.SequenceEqual(hmac))
                .FirstOrDefault();

            if (kvp.Value == null) return false;

            // The entry is removed before the file checks, so if the move throws, the entry is
            // already gone from file_hashes.
            file_hashes.Remove(kvp.Key);
            var path = Path.Combine(root, kvp.Key.ToString());

            if (use_trash)
            {
                // Trash indexes only ever grow while the instance lives.
                var trash_path = Path.Combine(trash_root, current_trash_index.ToString());
                if (!System.IO.File.Exists(path))
                {
                    throw new Exception("Internal error moving file to trash.");
                }
                System.IO.File.Move(path, trash_path);
                trash_hashes.Add(current_trash_index, hmac);
                current_trash_index++;
            }
            else
            {
                System.IO.File.Delete(path);
            }
            return true;
        }
        /// <summary>
        /// Restores an item from the recycle bin to the registry.
        /// </summary>
        /// <param name="hmac">The hmac identifier of the item to be restored.</param>
        /// <exception cref="Exception"></exception>
        public void Restore(byte[] hmac)
        {
            var kvp = trash_hashes
                .Where(x => x.Value.SequenceEqual(hmac))
                .FirstOrDefault();

            if (kvp.Value == null)
            {
                throw new Exception("Failed to restore entry.");
            }

            /// Removes the item from the trash.
            trash_hashes.Remove(kvp.Key);
            // A restored file gets a fresh index rather than its old one.
            var path = Path.Combine(root, current_index.ToString());
            var trash_path = Path.Combine(trash_root, kvp.Key.ToString());
            if (!System.IO.File.Exists(trash_path))
            {
                throw new Exception("Internal error restoring file from trash.");
            }
            System.IO.File.Move(trash_path, path);
            file_hashes.Add(current_index, hmac);
            current_index++;
        }
        /// <summary>
        /// Gets the path in the local device of an item stored in the trash.
        /// </summary>
        /// <param name="hmac">Hmac identifier of the item.</param>
        /// <exception cref="Exception"></exception>
        public string GetTrashItemPath(byte[] hmac)
        {
            var kvp = trash_hashes
                .Where(x => x.Value.SequenceEqual(hmac))
                .FirstOrDefault();

            if (kvp.Value == null)
            {
                throw new Exception("Failed to restore entry.");
            }
            return Path.Combine(trash_root, kvp.Key.ToString());
        }
        /// <summary>
        /// Very simple representation of the file registry.
        /// </summary>
        public IEnumerable<KeyValuePair<long, byte[]>> ViewFiles()
        {
            // Exposes the live dictionary content, so enumerating it while files are added or
            // deleted will fail.
            return file_hashes.AsEnumerable();
        }
    }
}
