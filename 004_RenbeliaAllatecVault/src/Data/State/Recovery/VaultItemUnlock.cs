/*
 * Defines the abstract unlock for a vault item and how its JSON is read back. Each unlock keeps
 * one VaultItem as item 0 in an AsymmetricMailbox, sealed either with a password or with the key
 * the subclass builds through GetKey. On load, BaseConverter reads the numeric Type of each unlock
 * object and deserializes it into the matching subclass. Its settings use
 * VaultItemRecoveryContractResolver so that reading the concrete class does not pick BaseConverter
 * again.
 */
using BetterLists;
using BetterLists.Mail;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Recovery;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using System.Runtime.Serialization;
using Bip39Fast.RecoveryCore;
using System.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Data.State.Recovery
{
    /// <summary>
    /// Represents a means of access to a VaultItem.
    /// </summary>
    [DataContract]
    [JsonConverter(typeof(BaseConverter))]
    public abstract class VaultItemUnlock : ICloneable
    {
        [DataMember]
        public abstract VaultItemUnlockType Type { get; set; }
        public abstract string DisplayName { get; }
        public abstract string DisplayIcon { get; }

        /// <summary>
        /// By default the input is ignored. A subclass that builds its key from user input
        /// overrides this, and GetData only ever calls this overload.
        /// </summary>
        public virtual string GetKey(string input) => GetKey();
        public abstract string GetKey();

        /// <summary>
        /// Applys a transformation to the input to obtain a more readable result
        /// that will have better compatibility with any recovery mechanism.
        /// </summary>
        public abstract void Format();

        [DataMember]
        public bool IsFormatted { get; set; }

        /// <summary>
        /// Holds the sealed VaultItem under the fixed key 0. SetData or UpdatePassword must have
        /// run before the three properties below are read, since they read straight through it.
        /// </summary>
        [DataMember]
        private AsymmetricMailbox<int> mail_box { get; set; }
        public bool IsUsingDefaultPassword => mail_box.IsUsingDefaultPassword;
        public string Challenge => mail_box.Challenge;
        public EncryptionIterationLevel Iterations => mail_box.Iterations;

        object ICloneable.Clone() => Clone();

        /// <summary>
        /// Creates the same concrete subclass through its parameterless constructor and copies the
        /// mailbox, Type and IsFormatted. Fields declared in a subclass are not copied here, so
        /// such a subclass needs its own override.
        /// </summary>
        public virtual VaultItemUnlock Clone()
        {
            VaultItemUnlock unlock = (VaultItemUnlock)Activator.CreateInstance(GetType());
            unlock.mail_box = (AsymmetricMailbox<int>)mail_box.Clone();
            unlock.Type = Type;
            unlock.IsFormatted = IsFormatted;
            return unlock;
        }

        public bool PasswordMatches(string? password) => mail_box.PasswordMatches(password);
        /// <summary>
        /// Replaces the whole mailbox rather than re-keying it, so the new one holds only the given
        /// data under key 0.
        /// </summary>
        public void UpdatePassword(VaultItem data, string? password = null)
        {
            mail_box = new AsymmetricMailbox<int>(password);
            mail_box.AddItem(0, new LoadItem(data));
        }

        /// <summary>
        /// The first call seals the mailbox with this unlock's own GetKey(). Later calls only
        /// replace item 0 and keep the existing key, so changing the key goes through
        /// UpdatePassword.
        /// </summary>
        public void SetData(VaultItem backup)
        {
            LoadItem item = new LoadItem(backup);
            if (mail_box == null)
            {
                mail_box = new AsymmetricMailbox<int>(GetKey());
                mail_box.AddItem(0, item);
            }
            else
            {
                mail_box.UpdateItem(0, item);
            }
        }

        public VaultItem GetData(string input)
        {
            return mail_box.OpenItem(0, GetKey(input)).Value.Get<VaultItem>();
        }

        /// <summary>
        /// BaseConverter switches on the numeric values 0, 1 and 2, so reordering these members
        /// changes which subclass stored JSON loads into.
        /// </summary>
        public enum VaultItemUnlockType
        {
            password,
            keychain,
            questionnaire
        }
    }

    internal class VaultItemRecoveryContractResolver : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            // Returning no converter for concrete subclasses keeps BaseConverter from being picked
            // when ReadJson itself deserializes them.
            if (typeof(VaultItemUnlock).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                return null!;
            return base.ResolveContractConverter(objectType);
        }
    }

    internal class BaseConverter : JsonConverter
    {
        static JsonSerializerSettings SpecifiedSubclassConversion = new()
        {
            ContractResolver = new VaultItemRecoveryContractResolver()
        };

        public override bool CanConvert(Type objectType) => objectType == typeof(VaultItemUnlock);
        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // Load JObject from stream
            Enum.TryParse(reader.Path, true, out VaultItemType type);
            var jObject = JObject.Load(reader);
            // Type 0 loads a PasswordUnlock, 1 a KeyChainUnlock and 2 a QuestionnaireRecovery, and
            // any other number, such as 3, throws. The JObject is turned back into text and parsed
            // again with the resolver settings.
            switch (jObject["Type"].Value<int>())
            {
                case 0: return Serializer.DeserializeObject<PasswordUnlock>(jObject.ToString(), SpecifiedSubclassConversion);
                case 1: return Serializer.DeserializeObject<KeyChainUnlock>(jObject.ToString(), SpecifiedSubclassConversion);
                case 2: return Serializer.DeserializeObject<QuestionnaireRecovery>(jObject.ToString(), SpecifiedSubclassConversion);
                default: throw new Exception();
            }
        }

        /// <summary>
        /// With CanWrite false, Json.NET writes these objects with its default handling, so
        /// WriteJson is not reached.
        /// </summary>
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) => throw new NotSupportedException();
    }
}
