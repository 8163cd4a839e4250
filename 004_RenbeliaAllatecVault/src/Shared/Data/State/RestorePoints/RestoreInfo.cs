/*
 * Serializable label for one restore point: when it was made, in local time, plus an optional
 * description.
 */
using System;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.RestorePoints
{
	[DataContract]
	public class RestoreInfo
	{
		[DataMember]
		public DateTime DateCreated { get; set; } = DateTime.Now;

		[DataMember]
		public string? CreationInfo { get; set; }
	}
}
