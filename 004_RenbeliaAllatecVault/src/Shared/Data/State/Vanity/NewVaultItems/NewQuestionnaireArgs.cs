using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Bip39Fast.RecoveryCore;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems
{
	/// <summary>
	/// Name, WebsiteUrl and Values are the DataMembers; Vanity and the category overrides are left
	/// out.
	/// </summary>
	[DataContract]
	public class NewQuestionnaireArgs : NewVaultItemArgs
	{
		[DataMember]
		public override string? Name { get; set; } = "";

		[DataMember]
		public string? WebsiteUrl { get; set; } = "";

		[DataMember]
		public List<string> Values { get; set; } = new List<string>();


		public override VanityQuery? Vanity { get; set; }

        public override VaultCategory? Category { get => VaultCategory.Questionnaires; }
        public override VaultItemType? SubCategory => null;

		public override bool PreviewEnabled => false;

		public override string GetPreview()
		{
			return "";
		}

		public void Clear()
		{
			Name = "";
			WebsiteUrl = "";
			Values.Clear();
		}

		/// <summary>
		/// The questionnaire is stored whole as JSON in the "Questions" value, so every public
		/// property becomes part of the saved format.
		/// </summary>
		public override VaultItem ToVaultItem(VaultItemDescription desc)
		{
			VaultItem vault_item = new VaultItem();
			vault_item.Values = new Dictionary<string, VaultItemData>();
			vault_item.Description = desc;
			vault_item.Description.Properties.Add("Type", "Questionnaire");

			// This value is unused; "Questions" serializes the object again below.
			var json = JsonConvert.SerializeObject(this);

			vault_item.Values.Add("Settings", new VaultItemData(null,
				new[]
				{
					VaultItemDataFlags.IsNotShown,
					VaultItemDataFlags.BaseVersion(1),
					VaultItemDataFlags.SpecialVersion(1), // This applies to all questionnaires. Opening other types of questionnaires encoded this way will break, so use a different format.
					VaultItemDataFlags.VaultItemDataType(VaultItemType.Questionnaire), // Helps identify the item's type. This can explicitly be look for on screens for specific item types.
				}));

			vault_item.Values.Add("Questions", new VaultItemData(JsonConvert.SerializeObject(this),
				new[]
				{
					VaultItemDataFlags.FormatQuestionnaireJSON,
				}));

			return vault_item;
		}

		/// <summary>
		/// Values is copied, so Clear() or edits on the clone leave this instance's list as it is.
		/// </summary>
		public NewQuestionnaireArgs Clone()
		{
			return new NewQuestionnaireArgs()
			{
				Name = Name,
				WebsiteUrl = WebsiteUrl,
				Values = new List<string>(Values),
			};
		}
	}
}
