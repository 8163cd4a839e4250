/*
 * Keeps encrypted snapshots of a data folder, each stored in a password-protected mailbox under a
 * RestoreInfo key. Initialize must run first, since the mailbox starts null and AddRestorePoint
 * throws without it. AddRestorePoint snapshots the folder and then prunes by age and count.
 * Restore writes a snapshot's files back over the folder. ChangePassword re-encrypts every
 * snapshot and also rewrites the login methods file inside each one, so the login methods stored
 * in each snapshot follow the new password.
 */
using BetterLists;
using BetterLists.Mail;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods;
using Renbelia.Allatec.Vault.Shared.Utility;
using Renbelia.Allatec.Vault.Data.State.Vault;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;

namespace Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints
{
	[DataContract]
	public class RestorePointsState
	{
		[DataMember]
		public TimeSpan? KeepFor { get; set; } = TimeSpan.FromDays(21);

		[DataMember]
		public int? KeepCount { get; set; } = 30;

		[DataMember]
		private AsymmetricMailbox<RestoreInfo> restores { get; set; }

		public bool IsInitialized => restores != null;

		public void Initialize(string password)
		{
			restores = new AsymmetricMailbox<RestoreInfo>(password);
		}

		public IEnumerable<RestoreInfo> Restores => restores.Keys;

		public void AddRestorePoint(string data_folder, string creation_info)
		{
			if (!IsInitialized)
			{
				throw new Exception("RestorePointsState is not initialized and can't be used.");
			}

			// With either limit null no snapshot is taken, and RemoveExpired then clears every
			// stored point.
			if (KeepFor != null && KeepCount != null)
			{
				_AddRestore(data_folder, creation_info);
			}

			RemoveExpired();
		}

		private void _AddRestore(string data_folder, string creation_info)
		{
			// Each key is the file path with the data folder prefix cut off, so it keeps its
			// leading separator, e.g. /data plus /data/keychain/x gives /keychain/x. Restore and
			// the keychain match in ChangePassword rely on this form. Only the immediate parent
			// folder's name is checked for files and trash.
			var contents = Utils.GetFilesRecursive(data_folder)
				.Where(x => Path.GetFileName(Path.GetDirectoryName(x)) != "files")
				.Where(x => Path.GetFileName(Path.GetDirectoryName(x)) != "trash")
				.Where(x => Path.GetFileName(x) != RestorePointsLoader.RESTORE_POINTS_FILE_NAME)
				.Where(x => Path.GetFileName(x) != "api_cache")
				.ToDictionary(x =>
				{
					return x[data_folder.Length..];
				}, x => File.ReadAllBytes(x));


			restores.AddItem(new RestoreInfo() { CreationInfo = creation_info }, new LoadItem(contents));
		}

		private void RemoveExpired()
		{
			if (KeepFor != null && KeepCount != null)
			{
				// Points older than KeepFor, measured from local now, go first. Then, newest
				// first, everything past the KeepCount-th is dropped, e.g. KeepCount 30 with 32
				// left removes the two oldest.
				foreach (var item in restores.Keys.Where(x => x.DateCreated < DateTime.Now - KeepFor.Value))
				{
					restores.RemoveItem(item);
				}

				var extra = restores.Keys.OrderByDescending(x => x.DateCreated).Skip(KeepCount.Value);

				foreach (var item in extra)
				{
					restores.RemoveItem(item);
				}
			}
			else
			{
				restores.Clear();
			}
		}

		public bool PasswordMatches(string password)
		{
			return restores.PasswordMatches(password);
		}

		public void ChangePassword(string old_password, string new_password)
		{
			if (!restores.PasswordMatches(old_password))
			{
				throw new Exception("Password is incorrect.");
			}

			// Every item is opened with the old password before the mailbox is replaced, because
			// the new mailbox is built from these opened items.
			var all = restores.Keys.ToList().Select(x => restores.OpenItem(x, old_password)).ToList();

			restores = new AsymmetricMailbox<RestoreInfo>(all, new_password);


			// Need to manually hack into the login methods file.

			foreach (var restore in restores.Keys.ToList())
			{
				var item = restores.OpenItem(restore, new_password);

				var dict = item.Value.Get<Dictionary<string, byte[]>>();

				// Matches only keychain/<profile id>/login_methods; if there is none, Value is
				// null and loading fails.
				var login_item = dict.Where(x => Path.GetFileName(x.Key) == "login_methods")
					.Where(x => VaultProfile.IsProfileId(Path.GetFileName(Path.GetDirectoryName(x.Key))))
					.Where(x => Path.GetDirectoryName(Path.GetDirectoryName(x.Key)) == Path.DirectorySeparatorChar + "keychain")
					.FirstOrDefault();

				var login_methods = LoginMethodsLoader.LoadFromBytes(login_item.Value);

				// The vault state unlocked with the old password is what
				// login_methods.ChangePassword re-keys to the new one.
				var old_state = login_methods.GetVaultState(LoginMethodsState.LoginMethodType.password, old_password, out var info, out var triggers);

				login_methods.ChangePassword(old_state, new_password);

				// Remove then Add replaces the bytes under the same key, and UpdateItem writes the
				// changed dictionary back into the snapshot.
				dict.Remove(login_item.Key);
				dict.Add(login_item.Key, LoginMethodsLoader.SaveToBytes(login_methods));


				restores.UpdateItem(restore, new LoadItem(dict));
			}
		}

		public void Restore(string data_folder, RestoreInfo ri, string password)
		{
			if (!restores.PasswordMatches(password))
			{
				throw new Exception("Password is incorrect.");
			}

			var items = restores.OpenItem(ri, password);

			foreach (var file in items.Value.Get<Dictionary<string, byte[]>>())
			{
				// Keys start with a separator, so concatenation rebuilds the full path. Files in
				// the folder that are not in the snapshot are left in place.
				File.WriteAllBytes(data_folder + file.Key, file.Value);
			}

			// api_cache is never snapshotted, so the pre-restore cache is removed rather than left
			// beside the restored files.
			File.Delete(Path.Combine(data_folder, "api_cache"));
		}

		public void DeleteRestore(RestoreInfo ri)
		{
			// An unknown point throws rather than being ignored.
			if (!restores.ContainsItem(ri))
			{
				throw new Exception("Error: Restore point not found, can't delete.");
			}

			restores.RemoveItem(ri);
		}
	}
}
