using System;
using System.Security.Cryptography;
using System.Text;

namespace BetterLists
{
    /// <summary>
    /// Password encryption for small payloads. Layout: 16-byte salt, 16-byte IV, AES-CBC
    /// ciphertext, then a 32-byte HMAC-SHA256 over everything before it. The AES and HMAC keys
    /// both come from one PBKDF2 derivation whose iteration count is the EncryptionIterationLevel.
    /// Decryption returns null for a wrong password or altered data.
    /// </summary>
    public static class AESThenHMAC
    {
        private const int SALT_SIZE = 16;
        private const int IV_SIZE = 16;
        private const int MAC_SIZE = 32;

        public static string SimpleEncryptWithPassword(string secret, string password, EncryptionIterationLevel iterations)
        {
            return Convert.ToBase64String(SimpleEncryptWithPassword(Encoding.UTF8.GetBytes(secret), password, iterations));
        }

        public static string SimpleDecryptWithPassword(string encrypted, string password, EncryptionIterationLevel iterations)
        {
            byte[] bytes;
            // Text that is not valid Base64 gives null, the same as a wrong password.
            try { bytes = Convert.FromBase64String(encrypted); }
            catch (FormatException) { return null; }
            var plain = SimpleDecryptWithPassword(bytes, password, iterations);
            return plain == null ? null : Encoding.UTF8.GetString(plain);
        }

        public static byte[] SimpleEncryptWithPassword(byte[] secret, string password, EncryptionIterationLevel iterations)
        {
            var salt = RandomNumberGenerator.GetBytes(SALT_SIZE);
            var (aes_key, mac_key) = DeriveKeys(password, salt, iterations);

            using var aes = Aes.Create();
            aes.Key = aes_key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(secret, aes.IV);

            var ret = new byte[SALT_SIZE + IV_SIZE + cipher.Length + MAC_SIZE];
            salt.CopyTo(ret, 0);
            aes.IV.CopyTo(ret, SALT_SIZE);
            cipher.CopyTo(ret, SALT_SIZE + IV_SIZE);
            // The MAC covers the salt and IV as well as the ciphertext, so a change to any of them
            // makes decryption return null.
            HMACSHA256.HashData(mac_key, ret.AsSpan(0, ret.Length - MAC_SIZE)).CopyTo(ret, ret.Length - MAC_SIZE);
            return ret;
        }

        public static byte[] SimpleDecryptWithPassword(byte[] encrypted, string password, EncryptionIterationLevel iterations)
        {
            // The shortest accepted input is 64 bytes (16 salt + 16 IV + 32 MAC). Real output is
            // at least 80 bytes, because CBC padding adds one block even to an empty secret.
            if (encrypted == null || password == null || encrypted.Length < SALT_SIZE + IV_SIZE + MAC_SIZE) { return null; }
            var (aes_key, mac_key) = DeriveKeys(password, encrypted.AsSpan(0, SALT_SIZE).ToArray(), iterations);

            // The MAC is checked before anything is decrypted. FixedTimeEquals makes the
            // comparison time independent of where the bytes differ.
            var mac = HMACSHA256.HashData(mac_key, encrypted.AsSpan(0, encrypted.Length - MAC_SIZE));
            if (!CryptographicOperations.FixedTimeEquals(mac, encrypted.AsSpan(encrypted.Length - MAC_SIZE))) { return null; }

            using var aes = Aes.Create();
            aes.Key = aes_key;
            try
            {
                return aes.DecryptCbc(encrypted.AsSpan(SALT_SIZE + IV_SIZE, encrypted.Length - SALT_SIZE - IV_SIZE - MAC_SIZE), encrypted.AsSpan(SALT_SIZE, IV_SIZE));
            }
            catch (CryptographicException) { return null; }
        }

        private static (byte[] AesKey, byte[] MacKey) DeriveKeys(string password, byte[] salt, EncryptionIterationLevel iterations)
        {
            // A single 64-byte PBKDF2-SHA256 output is split into two keys: bytes 0-31 become the
            // AES-256 key and bytes 32-63 the HMAC key. The enum's numeric value is the iteration
            // count, so changing a member's value makes existing data undecryptable.
            var keys = Rfc2898DeriveBytes.Pbkdf2(password, salt, (int)iterations, HashAlgorithmName.SHA256, 64);
            return (keys[..32], keys[32..]);
        }
    }
}
