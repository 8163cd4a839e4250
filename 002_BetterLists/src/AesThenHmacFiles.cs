/*
 * Encrypts a stream or file with AES-256 in CFB mode and authenticates it with HMAC-SHA256, both
 * using the same 32-byte key. The output file is a 48-byte header followed by the ciphertext: the
 * 16-byte IV, then the 32-byte HMAC. The HMAC is taken over the plaintext, not the ciphertext. The
 * path overloads and the random-key overloads all end in Encrypt(Stream, string, byte[]). Decrypt
 * reverses that layout and releases plaintext only after the HMAC matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BetterLists
{
    public static class AesThenHmacFiles
    {
        /// <summary>
        /// Generates a fresh random 32-byte key and returns it; Decrypt needs exactly this key, so
        /// losing it leaves the output unreadable.
        /// </summary>
        public static async Task<byte[]> Encrypt(string in_file_path, string out_file_path)
        {
            var pk = RandomNumberGenerator.GetBytes(32);
            await Encrypt(in_file_path, out_file_path, pk);
            return pk;
        }
        public static async Task<byte[]> Encrypt(Stream in_file, string out_file_path)
        {
            var pk = RandomNumberGenerator.GetBytes(32);
            await Encrypt(in_file, out_file_path, pk);
            return pk;
        }
        public static async Task Encrypt(string in_file_path, string out_file_path, byte[] private_key)
        {
            Console.WriteLine($"Encrypting file {in_file_path}...");
            // Checked before anything opens because the stream overload deletes the output path
            // first, which would erase the input.
            if (Path.GetFullPath(in_file_path) == Path.GetFullPath(out_file_path))
            { throw new Exception("Input and output file cannot be the same."); }
            if (!File.Exists(in_file_path))
            { throw new Exception("Input file does not exist."); }
            using FileStream inp = File.OpenRead(in_file_path);
            await Encrypt(inp, out_file_path, private_key);
        }
        public static async Task Encrypt(Stream input_stream, string out_file_path, byte[] private_key)
        {
            if (private_key == null)
            { throw new ArgumentNullException(nameof(private_key)); }
            if (private_key.Length != 32)
            { throw new Exception("Private key must have a length of 32 bytes."); }
            // File.OpenWrite does not truncate, so a longer file left at this path would keep
            // stale bytes past the new end.
            if (File.Exists(out_file_path)) { File.Delete(out_file_path); }

            using var aes = Aes.Create();
            aes.KeySize = 256;
            aes.GenerateIV();
            aes.Key = private_key;
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CFB;

            using var hmac = HMAC.Create("HMACSHA256");
            {
                using FileStream file_stream = File.OpenWrite(out_file_path);

                // Header size is the 16-byte IV plus 256/8 = 32 HMAC bytes, so 48. The file is
                // pre-sized and writing starts after it, leaving room to fill in the header once
                // the hash is known.
                int size = aes.IV.Length + hmac.HashSize / 8;
                hmac.Key = private_key;

                file_stream.SetLength(size);
                file_stream.Position = size;

                using var encrypt_stream = new CryptoStream(file_stream, aes.CreateEncryptor(), CryptoStreamMode.Write);
                // Data flows from the input through the HMAC stream, then the AES stream, then the
                // file, so the HMAC sees plaintext. Leaving the block disposes the HMAC stream,
                // which finalizes hmac.Hash. Because that stream is not left open, disposing it
                // also closes the AES stream and the file, writing the last padded block.
                using var mac_crypto_stream = new CryptoStream(encrypt_stream, hmac, CryptoStreamMode.Write);
                await input_stream.CopyToAsync(mac_crypto_stream);
            }

            {
                using FileStream out_data_stream = File.OpenWrite(out_file_path);
                // Reopens the finished file and overwrites the reserved 48 bytes; hmac.Hash is set
                // only once the first block's streams were disposed.
                out_data_stream.Write(aes.IV, 0, aes.IV.Length);
                out_data_stream.Write(hmac.Hash);
            }
            Console.WriteLine($"Done. Wrote encrypted file to {out_file_path}");
        }
        public static async Task Decrypt(Stream input_stream, string out_file_path, byte[] private_key)
        {
            if (File.Exists(out_file_path)) { File.Delete(out_file_path); }
            using FileStream out_data_stream = File.OpenWrite(out_file_path);

            await Decrypt(input_stream, out_data_stream, private_key);
        }
        public static async Task Decrypt(Stream input_stream, Stream out_data_stream, byte[] private_key)
        {
            // get the hmac hash and the encryption iv
            byte[] hmac_hash = new byte[32]; // 256 bits hash length
            byte[] iv = new byte[16];
            // Reads the header in the order Encrypt wrote it: IV first, then HMAC.
            input_stream.Read(iv, 0, 16);
            input_stream.Read(hmac_hash, 0, 32);

            using var aes = Aes.Create();
            aes.KeySize = 256;
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CFB;
            aes.Key = private_key;
            aes.IV = iv;
            using (var hmac = HMAC.Create("HMACSHA256"))
            using (var plain_buffer = new MemoryStream())
            {
                hmac.Key = private_key;

                try
                {
                    // leaveOpen keeps plain_buffer usable after disposal, and disposing
                    // decrypt_stream flushes the final block through the HMAC stream and finalizes
                    // hmac.Hash. The plaintext is held in memory so nothing reaches the output
                    // before the check.
                    using (var mac_crypto_stream = new CryptoStream(plain_buffer, hmac, CryptoStreamMode.Write, true))
                    using (var decrypt_stream = new CryptoStream(mac_crypto_stream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        await input_stream.CopyToAsync(decrypt_stream);
                    }
                }
                catch (CryptographicException)
                {
                    // Bad padding fails as a wrong HMAC does, so the error does not tell which.
                    throw new Exception("Given key was not correct.");
                }
                // Compares, in constant time, the stored HMAC with the one computed over the
                // decrypted plaintext.
                if (!CryptographicOperations.FixedTimeEquals(hmac_hash, hmac.Hash))
                {
                    throw new Exception("Given key was not correct.");
                }
                plain_buffer.Position = 0;
                await plain_buffer.CopyToAsync(out_data_stream);
                await out_data_stream.FlushAsync();
            }
        }
        public static byte[] GetEncryptedHmac(string encrypted_file_path)
        {
            using FileStream inp = File.OpenRead(encrypted_file_path);

            // Skips the 16-byte IV and returns the stored HMAC without needing the key.
            inp.Position = 16;
            byte[] hmac_hash = new byte[32];
            inp.Read(hmac_hash, 0, 32);
            return hmac_hash;
        }
    }
}
