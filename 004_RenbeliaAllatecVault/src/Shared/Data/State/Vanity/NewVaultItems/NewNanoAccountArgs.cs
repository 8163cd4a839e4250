/*
 * Describes a Nano account to be added to a vault, built from a seed and an index and turned into
 * a vault item. Among the settable properties, the seed, index, vanity query and name are data
 * members, but the Account object is not. It is rebuilt from seed and index after deserialization,
 * so those two must round-trip. FromMnemonic converts the phrase to entropy and goes through
 * FromSeed. ToVaultItem lays out the address, seed, mnemonic view, index, source and date as
 * display values.
 */
using Nano.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using Bip39Fast.RecoveryCore;
using dotnetstandard_bip39;
using System.Runtime.Serialization;
using Bip39Fast.RecoveryJobs;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using BetterLists;
using Renbelia.Allatec.Vault.Shared.Utility.Models.Exports.Nault;
using Newtonsoft.Json;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems
{
	[DataContract]
	public class NewNanoAccountArgs : NewVaultItemArgs
	{
		/// <summary>
		/// Set by FromSeed and OnDeserialized; GetPreview and ToVaultItem read its Address.
		/// </summary>
		public Nano.Net.Account Account { get; set; }
		[DataMember]
		public uint Index { get; set; }
		[DataMember]
		public string Seed { get; set; }
		[DataMember]
		public override VanityQuery? Vanity { get; set; }

        [DataMember]
        public override VaultCategory? Category { get => VaultCategory.Crypto_Keys; }

        [DataMember]
        public override VaultItemType? SubCategory => VaultItemType.NanoSeed;

        [DataMember]
        public override string? Name { get; set; }

        public override bool PreviewEnabled => true;

        /// <summary>
        /// Runs after the data contract serializer has filled Seed and Index, so Account is ready
        /// for previews of loaded items.
        /// </summary>
        [OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// Restore the type from the seed and index properties.

            Account = new Account(Seed, Index);
		}

		public override string GetPreview()
		{
			return Account.Address;
		}

		public static NewNanoAccountArgs FromSeed(string seed, uint index)
		{
			return new NewNanoAccountArgs()
			{
				Account = new Nano.Net.Account(seed, index),
				Seed = seed,
				Index = index,
				DateAdded = DateTime.UtcNow,
			};
		}

        /// <summary>
        /// Default and full show the whole id. The short form keeps the first and last nine
        /// characters, e.g. a 20-character id becomes nine characters, "...", then nine more. An id
        /// shorter than nine characters makes Substring throw.
        /// </summary>
        public static Dictionary<TitlePreviewType, string> TitleOptions(string public_id)
        {
			return new Dictionary<TitlePreviewType, string>
			{
				{ TitlePreviewType.Default, public_id },
				{ TitlePreviewType.full_public_address, public_id },
				{ TitlePreviewType.short_public_address, public_id.Substring(0, 9) + "..." + public_id[^9..] },
				{ TitlePreviewType.masked, "********************************" },
				{ TitlePreviewType.masked_with_prefix, "nano_***" }
			};
		}

		public static NewNanoAccountArgs FromMnemonic(string mnemonic, BIP39Wordlist word_list, uint index)
		{
			var bip39 = new BIP39();
			// The entropy comes back as a string and serves directly as the seed passed to
			// FromSeed with the same index.
			var recovery_seed_bytes = bip39.MnemonicToEntropy(mnemonic, word_list);
			return FromSeed(recovery_seed_bytes, index);
		}

		/// <summary>
		/// Always returns failed_to_parse, carrying the parse error where the text did not parse; a
		/// successful parse of the text does not yet produce a result.
		/// </summary>
		public static LoadResponse<NewNanoAccountArgs> FromExport(string file_text)
		{
			try
			{
				// Attempt to decode a valid Nault file first.
				var root = Serializer.DeserializeObject<Root>(file_text);
			}
			catch (Exception ex)
			{
				return new LoadResponse<NewNanoAccountArgs>(LoadResponse.LoadResponseType.failed_to_parse, null, ex);
			}

			return new LoadResponse<NewNanoAccountArgs>(LoadResponse.LoadResponseType.failed_to_parse);
		}

		public override VaultItem ToVaultItem(VaultItemDescription desc)
		{
			var vault_item = new VaultItem();
			vault_item.Values = new Dictionary<string, VaultItemData>();
			vault_item.Description = desc;
			// The Type property is added onto the description the caller passed in, which the new
			// item keeps as its own Description.
			vault_item.Description.Properties.Add("Type", "Nano Address");

			vault_item.Values.Add("Address", new VaultItemData(Account.Address,
				new[]
				{
					VaultItemDataFlags.HideByDefault,
					VaultItemDataFlags.ClickToCopy,
					VaultItemDataFlags.UseCodeFont,
					VaultItemDataFlags.ShowToolTip("Your public Nano address."),
				}));

			vault_item.Values.Add("Seed", new VaultItemData(Seed,
				new[]{
					VaultItemDataFlags.HideByDefault,
					VaultItemDataFlags.ClickToCopy,
					VaultItemDataFlags.UseCodeFont,
					VaultItemDataFlags.ShowToolTip("Your private Nano address seed. Do not share with anyone else!"),
				}));

			// Holds the same seed string as the Seed value; the ShowAsMnemonic flag marks it for
			// display as a phrase.
			vault_item.Values.Add("Seed Mnemonic", new VaultItemData(Seed,
				new[]{
					VaultItemDataFlags.ShowAsMnemonic(),
					VaultItemDataFlags.HideByDefault,
					VaultItemDataFlags.ClickToCopy,
					VaultItemDataFlags.UseCodeFont,
					VaultItemDataFlags.ShowToolTip("Your private Nano backup phrase. Do not share with anyone else!")
				}));

			vault_item.Values.Add("Index", new VaultItemData(Index.ToString(),
				new[]{
					VaultItemDataFlags.HideByDefault,
					VaultItemDataFlags.ClickToCopy,
					VaultItemDataFlags.UseCodeFont,
					VaultItemDataFlags.ShowToolTip("The index is used to derive your public address from the seed."),
				}));

			// Any vanity query marks the item as a generator result; the clear-replace flag lets
			// the user reset it to Manual Input.
			vault_item.Values.Add("Source", new VaultItemData(Vanity == null ? "Manual Input" : "Generator Result",
				new[]{
					VaultItemDataFlags.AllowClearReplace("Manual Input", "Remove source", "This will remove the \"Source\" data point and replace it with \"Manual Input\" This cannot be undone."),
					VaultItemDataFlags.ShowToolTip("How this item was added to the vault."),
					VaultItemDataFlags.LeftColumn,
					VaultItemDataFlags.ShowAsMudText
				}));

			// The date is taken in UTC at conversion time rather than from DateAdded, and
			// ConvertFromUtc flags it for local display.
			vault_item.Values.Add("Date Added", new VaultItemData(DateTime.UtcNow,
				new[]{
					VaultItemDataFlags.ConvertFromUtc,
					VaultItemDataFlags.ShowToolTip("The day this item was added to the vault."),
					VaultItemDataFlags.LeftColumn,
					VaultItemDataFlags.ShowAsMudText
				}));

			return vault_item;
		}

	}
}
