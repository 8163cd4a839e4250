using BetterLists;
using BetterLists.Mail;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods
{
    /// <summary>
    /// Stores password hash states and responses to questionnaires.
    /// </summary>
    [DataContract]
    public class LoginMethodsState
    {
        /// <summary>
        /// One mailbox per login method, each holding its own encrypted copy of every vault item
        /// under that method's password.
        /// </summary>
        [DataMember]
        private Dictionary<LoginMethodType, AsymmetricMailbox<string>> logins { get; set; }
            = new Dictionary<LoginMethodType, AsymmetricMailbox<string>>();

        /// <summary>
        /// Login methods available.
        /// </summary>
        public enum LoginMethodType
            { password, questionnaire, os_key, keychain }
        /// <summary>
        /// Checks whether a specific login method is present in the state.
        /// </summary>
        /// <param name="login">Login method to be checked.</param>
        /// <returns>True if a the method has been created.</returns>
        public bool HasLoginMethod(LoginMethodType login)
        {
            return logins.ContainsKey(login);
        }
        /// <summary>
        /// Adds a login method.
        /// This is used when first creating the vault and to change passwords.
        /// </summary>
        /// <param name="login">Login method to add.</param>
        /// <param name="password">Password to add.</param>
        /// <param name="vault">Clone vault to copy and encrypt from.</param>
        /// <exception cref="Exception">Cannot already exist or vault must be loaded.</exception>
        public void AddLoginMethod(LoginMethodType login, string password, VaultState vault)
        {
            // Each method type may appear only once; changing a password removes the old mailbox
            // first.
            if (HasLoginMethod(login))
            {
                throw new Exception("LoginMethodsState already contains a login method of this type.");
            }
            if (vault == null)
            {
                throw new Exception("Cannot add new method with an unloaded vault.");
            }
            // The mailbox is created before the copy loop so the indexer below can find it.
            logins.Add(login, new AsymmetricMailbox<string>(password));
            // Every item in the vault is copied in, so a new method can open the full vault
            // immediately.
            foreach (var item in vault._vault)
            {
                logins[login].AddItem(
                    item.Id, 
                    new LoadItem(
                        item, 
                        EncryptionIterationLevel.weakest, 
                        null
                    )
                );
            }
        }
        /// <summary>
        /// Removes a login. Throws an exception if it does not exist.
        /// </summary>
        /// <param name="login">The login method to remove.</param>
        /// <exception cref="Exception">Method does not exist; can't remove it.</exception>
        public void RemoveLoginMethod(LoginMethodType login)
        {
            if (!HasLoginMethod(login))
            {
                throw new Exception("LoginMethodsState doesn't contain a login method of this type.");
            }
            logins.Remove(login);
        }
        /// <summary>
        /// Checks whether the specified mail exists in any of the
        /// login states.
        /// </summary>
        /// <param name="item">Mail to check for.</param>
        /// <returns>True if it does.</returns>
        public bool ContainsItem(VaultItemDescription item)
        {
            return ContainsItem(item.Id);
        }
        /// <summary>
        /// Checks whether the specified mail exists in any of the
        /// login states.
        /// </summary>
        /// <param name="id">Id of mail to check for.</param>
        /// <returns>True if it does.</returns>
        /// <exception cref="Exception">
        /// The mail exists in one login state but is missing from a later one.
        /// </exception>
        public bool ContainsItem(string id)
        {
            // Once any mailbox has the id, every later mailbox must have it too; an earlier miss
            // followed by a hit is not detected.
            var check = false;
            foreach (var mailbox in logins)
            {
                var result = mailbox.Value.ContainsItem(id);
                if (check && !result)
                {
                    throw new Exception("LoginMethodsState data inconsistent.");
                }
                // With no login methods at all, the result is false.
                check |= result;
            }
            return check;
        }
        /// <summary>
        /// Completely recreates the password mailbox.
        /// </summary>
        /// <param name="vault">Vault to copy and encrypt.</param>
        /// <param name="new_password">New password.</param>
        public void ChangePassword(VaultState vault, string new_password)
        {
            // Throws if no password method exists or the vault is not loaded, before any new
            // mailbox is built.
            if (vault == null) { throw new Exception("Cannot add new method with an unloaded vault."); }
            RemoveLoginMethod(LoginMethodType.password);
            AddLoginMethod(LoginMethodType.password, new_password, vault);
        }
        /// <summary>
        /// Completely recreates the password mailbox using the default
        /// vault password. Useful for password removal.
        /// </summary>
        /// <param name="vault">Vault to copy and encrypt.</param>
        public void RemovePassword(VaultState vault)
        {
            // The vault stays openable with the default password, so the method is never left
            // missing.
            if (vault == null) { throw new Exception("Cannot add new method with an unloaded vault."); }
            RemoveLoginMethod(LoginMethodType.password);
            AddLoginMethod(
                LoginMethodType.password, 
                VaultProfile.DefaultVaultPassword, 
                vault);
        }
        /// <summary>
        /// Adds a new item to the mailbox.
        /// This method has an extremely fast compile speed.
        /// </summary>
        /// <param name="item">Item to add to all mailboxes.</param>
        public void AddItem(VaultItemDescription item)
        {
            // One LoadItem is shared across all mailboxes, each encrypting under its own password.
            var load_item = new LoadItem(item, EncryptionIterationLevel.weakest, null);
            foreach (var mailbox in logins)
            {
                mailbox.Value.AddItem(item.Id, load_item);
            }
        }
        /// <summary>
        /// Updates an item in the mailbox.
        /// This method has an extremely fast compile speed.
        /// </summary>
        /// <param name="item">Item to update.</param>
        public void UpdateItem(VaultItemDescription item)
        {
            var load_item = new LoadItem(item, EncryptionIterationLevel.weakest, null);
            foreach (var mailbox in logins)
            {
                mailbox.Value.UpdateItem(item.Id, load_item);
            }
        }
        /// <summary>
        /// Removes an item from the mailbox.
        /// This method has an extremely fast compile speed.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        public void RemoveItem(VaultItemDescription item)
        {
            RemoveItem(item.Id);
        }
        /// <summary>
        /// Removes a mail from the mailbox.
        /// This method has an extremely fast compile speed.
        /// </summary>
        /// <param name="item_id">Id of mail to remove.</param>
        public void RemoveItem(string item_id)
        {
            // Removal runs on every mailbox so that ContainsItem stays consistent across them.
            foreach (var mailbox in logins)
            {
                mailbox.Value.RemoveItem(item_id);
            }
        }
        /// <summary>
        /// Duplicates an item from the mailbox.
        /// This method has an extremely fast compile speed.
        /// </summary>
        /// <param name="item_id">Id of mail to duplicate.</param>
        /// <returns>The id of the new mail instance.</returns>
        public string DuplicateItem(string item_id)
        {
            // One new id is used in all mailboxes so the copy lines up across login methods.
            var guid_id = VaultItemDescription.CreateId();
            foreach (var mailbox in logins)
            {
                mailbox.Value.DuplicateMail(item_id, guid_id);
            }
            return guid_id;
        }
        /// <summary>
        /// Checks if the password matches the password entry of
        /// the desired recovery method.
        /// </summary>
        /// <param name="login">Login method.</param>
        /// <param name="password">Password to check.</param>
        /// <returns>True if the password mailbox can be decrypted.</returns>
        /// <exception cref="Exception">The login method has not been created.</exception>
        public bool PasswordMatches(LoginMethodType login, string password)
        {
            if (!HasLoginMethod(login))
            {
                throw new Exception("Login method has not been created.");
            }
            return logins[login].PasswordMatches(password);
        }
        /// <summary>
        /// Given the login type and password, extracts a VaultState
        /// from the corresponding mailbox.
        /// </summary>
        /// <param name="login">Type of login method.</param>
        /// <param name="password">Password for the login method.</param>
        /// <returns>The decrypted vault state.</returns>
        /// <exception cref="Exception">The login method has not been created or a mail could not be opened.</exception>
        public VaultState GetVaultState
            (LoginMethodType login, 
            string password, 
            out VaultItemDescription file_system_item,
            out VirtualFolder<string> file_system)
        {
            if (!HasLoginMethod(login))
            {
                throw new Exception("Login method has not been created.");
            }
            var state = new VaultState();

            file_system_item = null;
            file_system = null;
            // Every item is opened with the same password; a null description aborts the whole
            // load.
            foreach(var item in logins[login].View())
            {
                var mail = logins[login].OpenItem(item, password);
                var description = mail.Value.Get<VaultItemDescription>();
                if (description == null)
                {
                    throw new Exception("Failed to open mail.");
                }
                // The id comes from the mailbox key, not from the stored description.
                description.Id = item.Key;
                // This tagged item holds the serialized virtual folder tree under the FileSystem
                // property, and it is also restored as a normal item.
                if (description.Name == "file_system__special_tag_0246391098942fdsfhgic")
                {
                    file_system_item = description;
                    file_system = JsonConvert
                        .DeserializeObject<VirtualFolder<string>>(description.Properties["FileSystem"]);
                }
                state.RestoreItem(description);
            }

            /// Ensures that there is consistency regarding the file system
            /// and the items belonging to the vault.
            if (file_system != null)
            {
                // ToList takes a snapshot so entries can be removed while iterating; folder
                // entries with no matching vault item are dropped.
                foreach (var tuple in file_system.ViewAllItemsWithFolders().ToList())
                {
                    if (!state.ContainsItem(tuple.Item2))
                    {
                        tuple.Item1.RemoveItem(tuple.Item2);
                    }
                }
            }

            return state;
        }
    }
}
