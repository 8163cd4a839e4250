/*
 * Records in UTC when a recovery entry started and, once marked, when it completed; calling
 * SetAsCompleted again overwrites the completion time.
 */
using System;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Bip39Recovery
{
	[DataContract]
	public class Bip39RecoveryJobEntryInfo
	{
		[DataMember]
		public DateTime StartedUtc { get; private set; } = DateTime.UtcNow;

		[DataMember]
		public DateTime? CompletedUtc { get; private set; } = null;

		public bool IsCompleted => CompletedUtc.HasValue;

		public void SetAsCompleted()
		{
			CompletedUtc = DateTime.UtcNow;
		}
	}
}
