/*
 * Holds the settings for a beta soft lockout: a warning text, how long before the lockout date
 * that warning would apply, the lockout date, and the message shown afterwards. Both status
 * properties return false whatever these settings hold, so neither the date, the period nor the
 * current time affects them.
 */
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using static Renbelia.Allatec.Vault.Shared.Data.State.VaultsGroup.Vaults.Vault.VaultFileSystem;
using System;
using System.Globalization;
using Bip39Fast.RecoveryCore;

namespace Renbelia.Allatec.Vault.Shared.Data.State.BetaTimeout
{
	public class BetaTimeout
	{
		public BetaTimeout()
		{
		}

		private bool disable_soft_lockout_warning = false;

		public static readonly BetaTimeout BananoBetaLockout = new BetaTimeout()
		{
			SoftLockoutWarning = "This round of Open Beta testing for Allatec Vault: Banano Edition will end at 12AM GMT on Wednesday, November 30th, 2022. Please be sure to create external backups of any private keys which you want to keep after this testing.",
			SoftLockoutWarningPeriod = TimeSpan.FromHours(48),
			SoftLockoutDateUtc = DateTime.ParseExact("30/11/2022", "dd/MM/yyyy", new CultureInfo("en-US")),
			SoftLockoutMessage = "This round of Open Beta for Allatec Vault: Banano Edition has ended. No new Vaults or Vault Items can be created at this time. You may still read your existing save data, but please be sure to store it securely until Allatec Vault is released to the public."
		};
		public DateTime SoftLockoutDateUtc { get; init; }

		/// <summary>
		/// Re-read on every access, so each use sees the current UTC time.
		/// </summary>
		private DateTime now => DateTime.UtcNow;

		public TimeSpan SoftLockoutWarningPeriod { get; init; }

		public string SoftLockoutWarning { get; init; }

		public string SoftLockoutMessage { get; init; }

		public bool IsSoftLockWarningShown
		{
			get
			{
				// The beta is over, the user is requested to upgrade to stable releases.
				return false;
			}
		}

		public bool IsSoftLocked
		{
			get
			{
				// The beta is over, the user is requested to upgrade to stable releases.
				return false;
			}
		}

		public void DisableSoftLockoutWarning()
		{
			this.disable_soft_lockout_warning = true;
		}
	}
}
