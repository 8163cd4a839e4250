/*
 * Holds a note's title and content and converts them into a vault item of the Notes category. The
 * item gets a hidden Settings value whose flags record the format versions and the Note type,
 * followed by an editable multiline Content value. No preview is offered, so GetPreview returns an
 * empty string.
 */
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Data.State.Vault;
using Renbelia.Allatec.Vault.Shared.Data.State.Vault;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using System;
using System.Collections.Generic;
using Bip39Fast.RecoveryCore;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewVaultItems
{
	public class NewNoteArgs : NewVaultItemArgs
	{

		public override VanityQuery? Vanity { get; set; }

        public override VaultCategory? Category { get => VaultCategory.Notes; }
        public override VaultItemType? SubCategory => null;

		public override bool PreviewEnabled => false;

		public override string? Name { get; set; }
		public string? Content { get; set; }

		public NewNoteArgs()
		{

		}

		public NewNoteArgs(string title, string content)
		{
			Name = title;
			Content = content;
		}

		public override string GetPreview()
		{
			return "";
		}

		public override VaultItem ToVaultItem(VaultItemDescription desc)
		{
			VaultItem vault_item = new VaultItem();
			vault_item.Values = new Dictionary<string, VaultItemData>();
			vault_item.Description = desc;
			vault_item.Description.Properties.Add("Type", "Note");

			// Settings carries no value, only flags, so the version and type can be checked before
			// Content is read.
			vault_item.Values.Add("Settings", new VaultItemData(null,
				new[]
				{
					VaultItemDataFlags.IsNotShown,
					VaultItemDataFlags.BaseVersion(1),
					VaultItemDataFlags.SpecialVersion(1), // This applies to all notes. Opening other types of notes encoded this way will break, so use a different format.
					VaultItemDataFlags.VaultItemDataType(VaultItemType.Note),
				}));

			vault_item.Values.Add("Content", new VaultItemData(Content,
				new[]
				{
					VaultItemDataFlags.HideByDefault,
					VaultItemDataFlags.ClickToCopy,
					VaultItemDataFlags.ClickToSave,
					VaultItemDataFlags.MultilineEditable(5),
				}));


			return vault_item;
		}

	}
}
