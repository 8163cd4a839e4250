using Renbelia.Allatec.Vault.Data.State;
using Renbelia.Allatec.Vault.Data.State.Vault;
using System;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Trash
{
	/// <summary>
	/// Records an item moved to trash, with when it was deleted and which vault it came from.
	/// </summary>
	public class TrashItem
	{
		public DateTime DateDeleted { get; init; }

		public VaultItemDescription Item { get; init; }

		public VaultProfile Vault { get; init; }
	}
}
