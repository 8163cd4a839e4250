using BetterLists;
using BetterLists.Mail;
using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Newtonsoft.Json;
using System.Linq;
using System.Text;

namespace Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.LoginMethods
{
    /// <summary>
    /// Handler for saving and loading LoginMethodsState objects.
    /// </summary>
    public static class LoginMethodsLoader
    {
        /// <summary>
        /// Used in both Save and Load, so the two always agree on the file name.
        /// </summary>
        public const string SETTINGS_FILE_NAME = "login_methods";
        /// <summary>
        /// Saves the login methods file into the specified folder, under
        /// LoginMethodsLoader.SETTINGS_FILE_NAME.
        /// </summary>
        public static void Save(LoginMethodsState mailbox, string folder, EncryptionIterationLevel iterations)
        {
            EncryptedJson.Save(mailbox, Path.Combine(folder, SETTINGS_FILE_NAME), iterations);
        }
        /// <summary>
        /// Loads a login method state from a byte array.
        /// </summary>
        /// <param name="bytes">
        /// UTF8 encoded byte array of the login methods file.
        /// </param>
        /// <returns>The decrypted login methods state.</returns>
        public static LoginMethodsState LoadFromBytes(byte[] bytes)
        {
            // The bytes must be the UTF8 JSON of a LoadItem, matching what SaveToBytes produces.
            var str = Encoding.UTF8.GetString(bytes);
            var item = Serializer.DeserializeObject<LoadItem>(str);
            return item.Get<LoginMethodsState>();
        }
        /// <summary>
        /// Serializes a login method state to a byte array.
        /// </summary>
        /// <param name="state">The login methods state to serialize.</param>
        /// <returns>UTF8 encoded byte array of the login methods file.</returns>
        public static byte[] SaveToBytes(LoginMethodsState state)
        {
            // Wrapped at Fast iteration level with a null password argument.
            var item = new LoadItem(state, EncryptionIterationLevel.weakest, null);
            var str = Serializer.SerializeObject(item);
            return Encoding.UTF8.GetBytes(str);
        }
        /// <summary>
        /// Loads a file from a folder directory. The name of the file must be specified at 
        /// LoginMethodsLoader.SETTINGS_FILE_NAME.
        /// </summary>
        public static LoadResponse<LoginMethodsState> Load(string folder)
        {
            // Loaded with a null password, as with LoadFromBytes.
            var result = EncryptedJson.TryLoad<LoginMethodsState>(Path.Combine(folder, SETTINGS_FILE_NAME), null);
            // A missing file gives an empty state marked created_new instead of an error.
            if (result.Response == LoadResponse.LoadResponseType.doesnt_exist)
            {
                result.Result = new LoginMethodsState();
                result.Response = LoadResponse.LoadResponseType.created_new;
            }
            return result;
        }
    }
}
