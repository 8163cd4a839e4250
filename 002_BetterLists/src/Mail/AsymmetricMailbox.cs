/*
 * Keeps a list of AsymmetricMail entries, all sealed under one RSA key pair created with the
 * mailbox. The private half is stored only in encrypted form, under a password. Adding an item
 * needs just the public key, so it takes no password. Opening an item first checks the password
 * against Challenge, then decrypts the private key at standard iterations and hands it to the
 * mail's Open. A null password is replaced by a fixed default wherever one is accepted. AddItem
 * rejects a key already present, comparing keys with Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace BetterLists.Mail
{
    [DataContract]
    public class AsymmetricMailbox<TKey> : ICloneable
    {
        [DataMember]
        public EncryptionIterationLevel Iterations { get; private set; } = EncryptionIterationLevel.standard;
        [DataMember]
        public string Challenge { get; private set; }
        [DataMember]
        private byte[] encrypted_private_key { get; set; }
        [DataMember]
        private RSAParameters public_key { get; set; }
        [DataMember]
        private List<AsymmetricMail<TKey>> mail_box { get; set; }

        /// <summary>
        /// Caches the result after the first read. Challenge and Iterations only change through a
        /// constructor or Clone, and Clone starts with an empty cache.
        /// </summary>
        private bool? is_using_default_password = null;
        public bool IsUsingDefaultPassword
        {
            get
            {
                if (is_using_default_password is not null)
                {
                    return is_using_default_password.Value;
                }
                is_using_default_password = PasswordMatches(DEFAULT_PASSWORD);
                return is_using_default_password.Value;
            }
        }

        public IEnumerable<TKey> Keys => mail_box.Select(x => x.Key);

        /// <summary>
        /// Deep copy: the encrypted private key bytes are copied and each mail is cloned, so
        /// changes to one mailbox's list do not reach the other.
        /// </summary>
        public object Clone()
        {
            AsymmetricMailbox<TKey> ret = new AsymmetricMailbox<TKey>();
            ret.Iterations = this.Iterations;
            ret.Challenge = this.Challenge;
            ret.encrypted_private_key = new byte[encrypted_private_key.Length];
            encrypted_private_key.CopyTo(ret.encrypted_private_key, 0);
            ret.public_key = this.public_key;
            ret.mail_box = new List<AsymmetricMail<TKey>>(this.mail_box.Select(x => (AsymmetricMail<TKey>)x.Clone()));
            return ret;
        }

        public AsymmetricMailbox()
        {

        }

        public AsymmetricMailbox(string password)
        {
            // The same substitution in PasswordMatches and OpenItem lets a mailbox created with
            // null be opened with null.
            password = password ?? DEFAULT_PASSWORD;

            using RSA rsa = RSA.Create();
            // Always encrypts at the standard level, matching the fixed level OpenItem decrypts
            // with, whatever Iterations holds.
            encrypted_private_key = AESThenHMAC.SimpleEncryptWithPassword(rsa.ExportRSAPrivateKey(),
                                                                            password,
                                                                            EncryptionIterationLevel.standard);
            // Passing false exports only the public parameters, which every new mail is sealed
            // with.
            public_key = rsa.ExportParameters(false);
            mail_box = new List<AsymmetricMail<TKey>>();
            // The challenge lets a password be checked without trying to decrypt the private key.
            Challenge = LoadItem.GetChallenge(password, Iterations);
        }

        public AsymmetricMailbox(IEnumerable<KeyValuePair<TKey, LoadItem>> items, string password) : this(password)
        {
            foreach (var it in items)
            {
                AddItem(it);
            }
        }

        public bool PasswordMatches(string password) => LoadItem.PasswordMatches(Challenge, (password ?? DEFAULT_PASSWORD), Iterations);

        public void AddItem(TKey id, LoadItem li)
        {
            if (ContainsItem(id))
            {
                throw new Exception("Mailbox already contains an item with this description.");
            }
            mail_box.Add(new AsymmetricMail<TKey>(id, li, public_key));
        }
        public void AddItem(KeyValuePair<TKey, LoadItem> item) => AddItem(item.Key, item.Value);

        public bool ContainsItem(TKey id) => mail_box.Where(x => x.Key.Equals(id)).Any();

        /// <summary>
        /// MailFromId throws first when the id is absent, so the second message appears only if
        /// Remove fails on a mail that was found.
        /// </summary>
        public void RemoveItem(TKey id)
        {
            if (!mail_box.Remove(MailFromId(id)))
            {
                throw new Exception("Mailbox does not contain given item.");
            }
        }

        /// <summary>
        /// The item is re-added at the end of the list, so its position changes; if id is absent,
        /// RemoveItem throws before anything is added.
        /// </summary>
        public void UpdateItem(TKey id, LoadItem li)
        {
            RemoveItem(id);
            AddItem(id, li);
        }

        public void Clear()
        {
            mail_box.Clear();
        }

        /// <summary>
        /// Returns the first mail whose key Equals id.
        /// </summary>
        public AsymmetricMail<TKey> MailFromId(TKey id) => mail_box.Where(x => x.Key.Equals(id)).FirstOrDefault() ?? throw new Exception("Mailbox does not contain given id.");

        /// <summary>
        /// The password is verified before any decryption is attempted; item is opened with this
        /// mailbox's private key even if it came from elsewhere.
        /// </summary>
        public KeyValuePair<TKey, LoadItem> OpenItem(AsymmetricMail<TKey> item, string password)
        {
            password = password ?? DEFAULT_PASSWORD;
            if (!LoadItem.PasswordMatches(Challenge, password, Iterations))
            {
                throw new Exception("Password is incorrect.");
            }

            var private_key = AESThenHMAC.SimpleDecryptWithPassword(encrypted_private_key, password, EncryptionIterationLevel.standard);
            return item.Open(private_key);
        }

        public KeyValuePair<TKey, LoadItem> OpenItem(TKey index, string password) => OpenItem(MailFromId(index), password ?? DEFAULT_PASSWORD);

        /// <summary>
        /// Skips the ContainsItem check that AddItem makes, so new_key can end up repeated; the
        /// copy shares the original sealed payload.
        /// </summary>
        public void DuplicateMail(TKey old_key, TKey new_key)
        {
            mail_box.Add(MailFromId(old_key).CloneWithNewKey(new_key));
        }

        /// <summary>
        /// Returns the live list typed as IEnumerable, so later changes show through and changing
        /// the mailbox mid-enumeration throws.
        /// </summary>
        public IEnumerable<AsymmetricMail<TKey>> View()
        {
            return mail_box.AsEnumerable();
        }

        /// <summary>
        /// Used wherever a null password is given.
        /// </summary>
        private static readonly string DEFAULT_PASSWORD = Encoding.Default.GetString(Convert.FromHexString("8735853CC8DCC7CC58D3B0C23604796DD2CD7AA833DF1E8E9A7D699538F6B732B631EF8D9DBFAE141679"));
    }
}
