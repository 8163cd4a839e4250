/*
 * Derives a per-vault key from Windows Hello by signing a fixed challenge with a key credential
 * named after the vault id. On first use the credential is created and then opened; after that it
 * is only opened. Any non-success status yields null, and RemoveKey deletes the credential.
 */
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Security.Credentials;
using Windows.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Electron.Interfaces
{
    public class WindowsHello : IOsKeyProvider
    {
        /// <summary>
        /// This is the string that gets signed to produce the key; changing it changes every
        /// derived key.
        /// </summary>
        private const string challenge = "sign this challenge using Windows Hello to get a secure string";

        public async Task<bool> IsSupported()
        {
            return await KeyCredentialManager.IsSupportedAsync();
        }

        public async Task<string> GetSecureEncryptionKey(string vault_id, bool first_time)
        {
            if (first_time)
            {
                // If creation fails, the caller gets null and no open is attempted.
                if (!await CreateKeyAsync(vault_id)) return null;
                
            }
            return await GetKeyAsync(vault_id);
        }

        public async Task RemoveKey(string vault_id)
        {
            await KeyCredentialManager.DeleteAsync(vault_id);
        }

        private async Task<bool> CreateKeyAsync(string vault_id)
        {
            if (await KeyCredentialManager.IsSupportedAsync())
            {
                // ReplaceExisting overwrites any credential already stored under this vault id, so
                // keys derived from the old one cannot be produced again.
                var keyCreationResult = await KeyCredentialManager.RequestCreateAsync(vault_id, KeyCredentialCreationOption.ReplaceExisting);
                if (keyCreationResult.Status == KeyCredentialStatus.Success)
                {
                   
                    return true;
                }
            }
            return false;
        }

        private async Task<string> GetKeyAsync(string vault_id)
        {
            var openKeyResult = await KeyCredentialManager.OpenAsync(vault_id);
            if (openKeyResult.Status == KeyCredentialStatus.Success)
            {
                var userKey = openKeyResult.Credential;
                var signBuffer = CryptographicBuffer.ConvertStringToBinary(challenge, BinaryStringEncoding.Utf8);
                var signResult = await userKey.RequestSignAsync(signBuffer);
                if (signResult.Status == KeyCredentialStatus.Success)
                {
                    var signResultData = signResult.Result.ToArray();
                    // The signature bytes are decoded into the returned key string using the
                    // system's default text encoding.
                    return System.Text.Encoding.Default.GetString(signResultData);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

    }
}
