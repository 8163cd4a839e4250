/*
 * Describes one Banano account for the vault: a seed string, an address index and the Account
 * derived from both with the "ban" prefix. Instances come from FromSeed or FromMnemonic, from the
 * vanity generator, or from deserialization, which rebuilds Account from the stored Seed and
 * Index. GetPreview and TitleOptions feed the vault's locked-state title choices. ToVaultItem
 * turns the account into the set of labelled, flagged values the vault stores.
 */
using Bip39Fast.RecoveryCore;
using BetterLists;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using dotnetstandard_bip39;
using Nano.Net;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity
{
    [DataContract]
    public class NewBananoAccountArgs : NewVaultItemArgs
    {

        /// <summary>
        /// Not a data member, so it is never stored; it is recreated from Seed and Index, and
        /// GetPreview and ToVaultItem read it, so it must be set before either is called.
        /// </summary>
        public Account Account { get; set; }

        [DataMember]
        public uint Index { get; set; }

        [DataMember]
        public string Seed { get; set; }

        [DataMember]
        public override VanityQuery Vanity { get; set; }

        [DataMember]
        public override VaultCategory? Category => VaultCategory.Crypto_Keys;

        [DataMember]
        public override VaultItemType? SubCategory => VaultItemType.Banano_Address;

        [DataMember]
        public override string Name { get; set; }

        public override bool PreviewEnabled => true;

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Runs after Seed and Index have been read back, so the rebuilt account is the same
            // one they produced before serialization, with the same "ban" prefix the generator
            // uses.
            Account = new Account(Seed, Index, "ban");
        }

        public override string GetPreview()
        {
            // Throws NullReferenceException if Account was never set, for example on an instance
            // built with the bare constructor.
            return Account.Address;
        }

        public static NewBananoAccountArgs FromSeed(string seed, uint index)
        {
            // Vanity is left null here, so ToVaultItem later labels the item's source as "Manual
            // Input" rather than "Generator Result".
            return new NewBananoAccountArgs()
            {
                Account = new Account(seed, index, "ban"),
                Seed = seed,
                Index = index,
                DateAdded = DateTime.UtcNow
            };
        }

        public static Dictionary<TitlePreviewType, string> TitleOptions(string public_id)
        {
            // The address preview keeps the first 7 characters and the last 3; for
            // "ban_1abcdefghxyz" it gives "ban_1ab...xyz". Shorter than 7 characters throws
            // ArgumentOutOfRangeException in Substring, and null throws before any entry is built.
            return new Dictionary<TitlePreviewType, string> { { TitlePreviewType.Default, public_id },
                { TitlePreviewType.full_public_address, public_id },
                { TitlePreviewType.address_preview, $"{public_id.Substring(0, 7)}{"..."}{public_id[^3..]}"},
                { TitlePreviewType.masked, "********************************" },
                { TitlePreviewType.masked_with_prefix, "ban_***" }
            };
        }

        public static NewBananoAccountArgs FromMnemonic(string mnemonic, BIP39Wordlist word_list, uint index)
        {
            // The mnemonic is turned back into its entropy with the given word list, and that
            // entropy string is used as the seed, so the same phrase and index always give the
            // same account.
            return FromSeed(new BIP39().MnemonicToEntropy(mnemonic, word_list), index);
        }

        /// <summary>
        /// Any parse result is discarded; this always returns failed_to_parse with no text and no
        /// exception.
        /// </summary>
        public static LoadResponse<NewBananoAccountArgs> FromExport(string file_text)
        {
            try
            {
                BetterLists.Serializer.DeserializeObject<Utility.Models.Exports.Nault.Root>(file_text, null);
            }
            catch(Exception) 
            { 
            }       

            return new LoadResponse<NewBananoAccountArgs>(LoadResponse.LoadResponseType.failed_to_parse);
        }

        public override VaultItem ToVaultItem(VaultItemDescription desc)
        {
            // Each value is keyed by its display label and carries flags that control how it is
            // shown, hidden or copied; the same address backs the monKey, Address and Edit Preview
            // entries.
            VaultItem item = new VaultItem();
            item.Values = new Dictionary<string, VaultItemData>();
            item.Description = desc;
            item.Description.Properties.Add("Type", "Banano Address");
            item.Values.Add("MonKey", new VaultItemData(Account.Address, new[] { VaultItemDataFlags.ShowAsMonKey, VaultItemDataFlags.ShowToolTip("Your monKey!"), VaultItemDataFlags.LeftColumn, VaultItemDataFlags.IsOnlineOnlyContent }));
            item.Values.Add("Address", new VaultItemData(Account.Address, new[] { VaultItemDataFlags.HideByDefault, VaultItemDataFlags.ClickToCopy, VaultItemDataFlags.UseCodeFont, VaultItemDataFlags.ShowToolTip("Your public Banano address.") }));
            item.Values.Add("Seed", new VaultItemData(Seed, new[] { VaultItemDataFlags.HideByDefault, VaultItemDataFlags.ClickToCopy, VaultItemDataFlags.UseCodeFont, VaultItemDataFlags.ShowToolTip("The seed used to unlock your network address. Do not share this private key with anyone.") }));
            // Holds the raw seed, not a phrase; the mnemonic flag asks the display layer to render
            // that seed as BIP-39 words.
            item.Values.Add("Seed Mnemonic", new VaultItemData(Seed, new[] { VaultItemDataFlags.ShowAsMnemonic(VaultItemDataFlags.MnemonicFormat.bip_39_FLAG), VaultItemDataFlags.HideByDefault, VaultItemDataFlags.ClickToCopy, VaultItemDataFlags.UseCodeFont, VaultItemDataFlags.ShowToolTip("The mnemonic phrase used to unlock your network address. Do not share this private key with anyone.") }));
            item.Values.Add("Index", new VaultItemData(Index.ToString(), new[] { VaultItemDataFlags.HideByDefault, VaultItemDataFlags.ClickToCopy, VaultItemDataFlags.UseCodeFont, VaultItemDataFlags.ShowToolTip("The index is used to derive your specific public address from the seed.") }));
            // A vanity query is present only when the generator produced this item, which picks
            // "Generator Result"; accounts from FromSeed or FromMnemonic get "Manual Input".
            item.Values.Add("Source", new VaultItemData(Vanity == null ? "Manual Input" : "Generator Result", new[] { VaultItemDataFlags.AllowClearReplace("Manual Input", "Remove source", "This will remove the \"Source\" data point and replace it with \"Manual Input\" This cannot be undone."), VaultItemDataFlags.ShowToolTip("The method used to add this item to the vault."), VaultItemDataFlags.LeftColumn, VaultItemDataFlags.ShowAsMudText }));
            // Stamps the moment of conversion, not the DateAdded property of these args.
            item.Values.Add("Date Added", new VaultItemData(DateTime.UtcNow, new[] { VaultItemDataFlags.ConvertFromUtc, VaultItemDataFlags.ShowToolTip("The day this item was added to the vault."), VaultItemDataFlags.LeftColumn, VaultItemDataFlags.ShowAsMudText }));
            item.Values.Add("Edit Preview", new VaultItemData(Account.Address, new[] { VaultItemDataFlags.EditPreview, VaultItemDataFlags.ShowToolTip("Adjust how the public address is displayed in the vault while locked.") }));
            // Carries no value; it only holds hidden version and item-type markers for the stored
            // item.
            item.Values.Add("Settings", new VaultItemData(null, new[] { VaultItemDataFlags.IsNotShown, VaultItemDataFlags.HideLeftHeaderIfOnline, VaultItemDataFlags.BaseVersion(1), VaultItemDataFlags.SpecialVersion(1), VaultItemDataFlags.VaultItemDataType(VaultItemType.Banano_Address) }));
            return item;
        }
    }
}
