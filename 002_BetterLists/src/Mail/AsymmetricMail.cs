/*
 * Seals one key/item pair so that only the holder of a matching RSA private key can read it. The
 * constructor fills 128 random bytes and uses their base64 text as the password for EncryptedJson
 * at standard iterations. It then stores those raw bytes encrypted under the given public key with
 * PKCS#1 v1.5 padding. Key is kept unencrypted beside the payload. Open reverses these steps: it
 * decrypts the bytes, re-encodes them as base64, and decrypts the payload with that text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace BetterLists.Mail
{
    [DataContract]
    public class AsymmetricMail<TKey> : ICloneable
    {
        [DataMember]
        public string EncryptedItem { get; private set; }
        [DataMember]
        public byte[] RSAEncryptedAESKey { get; private set; }
        [DataMember]
        public RSAParameters PublicKey { get; private set; }
        [DataMember]
        public TKey Key { get; private set; }

        /// <summary>
        /// Only Key changes. EncryptedItem is copied unchanged, so the sealed pair still carries
        /// the original key, and Open on the clone returns that original key, not new_key.
        /// </summary>
        public AsymmetricMail<TKey> CloneWithNewKey(TKey new_key)
        {
            var clone = (AsymmetricMail<TKey>)Clone();
            clone.Key = new_key;
            return clone;
        }

        /// <summary>
        /// Copies the encrypted key bytes into a new array and clones Key when it implements
        /// ICloneable; otherwise Key is assigned as is.
        /// </summary>
        public object Clone()
        {
            AsymmetricMail<TKey> r = new AsymmetricMail<TKey>();
            r.EncryptedItem = this.EncryptedItem;
            r.RSAEncryptedAESKey = new byte[this.RSAEncryptedAESKey.Length];
            this.RSAEncryptedAESKey.CopyTo(r.RSAEncryptedAESKey, 0);
            r.PublicKey = this.PublicKey;
            var cloneable = this.Key as ICloneable;
            r.Key = cloneable is not null ? (TKey)cloneable.Clone() : this.Key;
            return r;
        }

        /// <summary>
        /// Leaves every member unset; Clone fills them right after construction.
        /// </summary>
        public AsymmetricMail()
        {

        }

        public AsymmetricMail(TKey desc, LoadItem li, RSAParameters public_key)
        {
            Key = desc;
            PublicKey = public_key;

            byte[] aes_key = new byte[128];
            RandomNumberGenerator.Fill(aes_key);
            string enc_key = Convert.ToBase64String(aes_key);

            // The whole pair, desc included, is encrypted, not just the item.
            EncryptedItem = EncryptedJson.GetEncrypted(new KeyValuePair<TKey, LoadItem>(desc, li), EncryptionIterationLevel.standard, enc_key);

            using var rsa = RSA.Create(public_key);
            // The raw bytes are RSA-encrypted, not their base64 text; Open re-encodes after
            // decrypting so both sides derive the same password string.
            RSAEncryptedAESKey = rsa.Encrypt(aes_key, RSAEncryptionPadding.Pkcs1);
        }

        /// <summary>
        /// private_key must be in PKCS#1 RSAPrivateKey form, the format ImportRSAPrivateKey reads.
        /// </summary>
        public KeyValuePair<TKey, LoadItem> Open(byte[] private_key)
        {
            using var rsa = RSA.Create();
            rsa.ImportRSAPrivateKey(private_key, out _);

            var key = rsa.Decrypt(RSAEncryptedAESKey, RSAEncryptionPadding.Pkcs1);

            // EncryptedItem is parsed as a LoadItem and decrypted with the recovered password,
            // then read back as the original pair.
            return Serializer.DeserializeObject<LoadItem>(EncryptedItem, null)
                             .Decrypted(Convert.ToBase64String(key))
                             .Get<KeyValuePair<TKey, LoadItem>>();
        }
    }
}
