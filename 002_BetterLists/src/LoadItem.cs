/*
 * Packages an object as serialized, compressed bytes, optionally encrypted with a password, beside
 * a challenge string that lets a password be checked before the payload is touched. The
 * constructor serializes, zips and, given a password, encrypts both the constant answer and the
 * data at one iteration level. Decrypted reverses that encryption, and Get then unzips and
 * deserializes. Challenge and Iterations must travel together, since every decrypt call reads
 * Iterations.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BetterLists
{
    [DataContract]
    public class LoadItem
    {
        public const string CHALLENGE_ANSWER = "00000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";

        [DataMember]
        public string Challenge { get; set; }
        [DataMember]
        public byte[] CompressedXml { get; set; }

        /// <summary>
        /// An unprotected item stores the constant itself as its challenge, so any other value
        /// counts as encrypted.
        /// </summary>
        public bool IsEncrypted => Challenge != CHALLENGE_ANSWER;

        /// <summary>
        /// Unzips CompressedXml with no decryption step, so a protected item must go through
        /// Decrypted first.
        /// </summary>
        public T Get<T>()
        {
            var obj = Compression.Unzip(CompressedXml);

            return Serializer.DeserializeObject<T>(obj);
        }

        [DataMember]
        public EncryptionIterationLevel Iterations = EncryptionIterationLevel.standard;

        public LoadItem()
        { 
        }

        public LoadItem(object obj, EncryptionIterationLevel iterations = EncryptionIterationLevel.standard, string password = null)
        {
            var data = Compression.Zip(Serializer.SerializeObject(obj));

            Iterations = iterations;

            // The challenge and the payload use the same password and iteration level, so a
            // matching challenge means the payload decrypts the same way.
            Challenge = password != null ? AESThenHMAC.SimpleEncryptWithPassword(CHALLENGE_ANSWER, password, iterations) : CHALLENGE_ANSWER;
            CompressedXml = password != null ? AESThenHMAC.SimpleEncryptWithPassword(data, password, iterations) : data;
        }

        public static string GetChallenge(string password, EncryptionIterationLevel iterations)
        {
            return AESThenHMAC.SimpleEncryptWithPassword(CHALLENGE_ANSWER, password, iterations);
        }

        public bool PasswordMatches(string password)
        {
            return AESThenHMAC.SimpleDecryptWithPassword(Challenge, password, Iterations) == CHALLENGE_ANSWER;
        }

        public static bool PasswordMatches(string challenge, string password, EncryptionIterationLevel iterations)
        {
            return AESThenHMAC.SimpleDecryptWithPassword(challenge, password, iterations) == CHALLENGE_ANSWER;
        }

        public LoadItem Decrypted(string password)
        {
            // With no password, an encrypted item yields null and a plain one yields a copy.
            if(string.IsNullOrEmpty(password))
            {
                if (IsEncrypted)
                    return null;
                else
                    return Clone();
            }
            else
            {
                var challenge = AESThenHMAC.SimpleDecryptWithPassword(Challenge, password, Iterations);
                // A wrong password returns null here, before the larger payload is decrypted.
                if (challenge != CHALLENGE_ANSWER)
                    return null;
                else
                {
                    return new LoadItem()
                    {
                        Challenge = challenge,
                        CompressedXml = AESThenHMAC.SimpleDecryptWithPassword(CompressedXml, password, Iterations),
                    };
                }
            }

        }

        public LoadItem Clone()
        {
            var n = new LoadItem();

            n.Challenge = this.Challenge;
            n.CompressedXml = new byte[this.CompressedXml.Length];
            CompressedXml.CopyTo(n.CompressedXml, 0);

            return n;
        }
    }
}
