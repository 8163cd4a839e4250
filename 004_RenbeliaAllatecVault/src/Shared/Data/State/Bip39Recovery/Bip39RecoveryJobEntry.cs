/*
 * Wraps a recovery job with its optional result and timing info for data-contract serialization.
 * An entry counts as successful once SetResult has stored a non-null result, which also stamps the
 * completion time. SetAsCompleted stamps the time alone, so a finished entry can still have
 * IsSuccess false.
 */
using Bip39Fast.RecoveryJobs;
using Renbelia.Allatec.Vault.Shared.Data.State.Bip39Recovery;
using System;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Bip39Recovery
{
	[DataContract]
	public class Bip39RecoveryJobEntry
	{
		[DataMember]
		public Bip39RecoveryJob Job { get; private set; }

		[DataMember]
		public Bip39RecoveryResultArgs? Results { get; private set; }

		public bool IsSuccess => Results != null;

		[DataMember]
		public Bip39RecoveryJobEntryInfo Info { get; private set; } = new();

		public Bip39RecoveryJobEntry() { }

		public Bip39RecoveryJobEntry(Bip39RecoveryJob job)
		{
			Job = job ?? throw new ArgumentNullException(nameof(job));
		}

		public void SetAsCompleted()
		{
			Info.SetAsCompleted();
		}

		public void SetResult(Bip39RecoveryResultArgs result)
		{
			// A second SetResult throws, so a stored result can never be replaced.
			if (Results != null)
			{
				throw new Exception("Cannot set the results of a completed recovery entry.");
			}

			Results = result ?? throw new ArgumentNullException(nameof(result));
			Info.SetAsCompleted();
		}
	}
}
