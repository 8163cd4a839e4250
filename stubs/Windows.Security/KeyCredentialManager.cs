// Stand-in for the Windows Hello (WinRT) key credentials: only the members this program calls.
// A credential is a random key kept per name under the user's config folder (WindowsHelloStandIn,
// made where it is missing); signing is HMAC-SHA256 with that key, so the same challenge
// always gives the same bytes, and deleting the credential removes the key.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.Security.Credentials
{
    public enum KeyCredentialStatus
    {
        Success,
        NotFound
    }

    public enum KeyCredentialCreationOption
    {
        ReplaceExisting
    }

    public class KeyCredentialRetrievalResult
    {
        public KeyCredentialStatus Status { get; init; }
        public KeyCredential Credential { get; init; }
    }

    public class KeyCredentialOperationResult
    {
        public KeyCredentialStatus Status { get; init; }
        public IBuffer Result { get; init; }
    }

    public class KeyCredential
    {
        private readonly byte[] key;

        internal KeyCredential(byte[] key)
        {
            this.key = key;
        }

        public Task<KeyCredentialOperationResult> RequestSignAsync(IBuffer data)
        {
            return Task.FromResult(new KeyCredentialOperationResult { Status = KeyCredentialStatus.Success, Result = new Windows.Storage.Streams.Buffer(HMACSHA256.HashData(key, data.Data)) });
        }
    }

    public static class KeyCredentialManager
    {
        private static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "WindowsHelloStandIn");
        private static string KeyPath(string name) => Path.Combine(Folder, Convert.ToHexString(System.Text.Encoding.UTF8.GetBytes(name)) + ".key");

        public static Task<bool> IsSupportedAsync() => Task.FromResult(true);

        public static Task<KeyCredentialRetrievalResult> RequestCreateAsync(string name, KeyCredentialCreationOption option)
        {
            Directory.CreateDirectory(Folder);
            var key = RandomNumberGenerator.GetBytes(32);
            File.WriteAllBytes(KeyPath(name), key);
            return Task.FromResult(new KeyCredentialRetrievalResult { Status = KeyCredentialStatus.Success, Credential = new KeyCredential(key) });
        }

        public static Task<KeyCredentialRetrievalResult> OpenAsync(string name)
        {
            if (!File.Exists(KeyPath(name)))
            {
                return Task.FromResult(new KeyCredentialRetrievalResult { Status = KeyCredentialStatus.NotFound });
            }
            return Task.FromResult(new KeyCredentialRetrievalResult { Status = KeyCredentialStatus.Success, Credential = new KeyCredential(File.ReadAllBytes(KeyPath(name))) });
        }

        public static Task DeleteAsync(string name)
        {
            File.Delete(KeyPath(name));
            return Task.CompletedTask;
        }
    }
}
