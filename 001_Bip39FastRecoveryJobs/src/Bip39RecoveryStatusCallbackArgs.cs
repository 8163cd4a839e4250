using System.Numerics;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Bip39Fast.RecoveryJobs
{
	[DataContract]
	public class Bip39RecoveryStatusCallbackArgs : EventArgs
	{
		/// <summary>
		/// Not to be confused with Bip39BruteForceRecovery. There are all inherited
		/// from that enum type. This only adds previous methods.
		/// </summary>
		public enum CurrentMethodType
		{
			not_running,
			next_closest_fuzzy_match,
			single_word_substitution,
			user_defined_unsure_words_sweep,
            index,
        }
		public enum StatusType
		{
			starting,
			completing
		}
		private static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();
		/// <summary>
		/// Shared singleton identified by a fixed string, returned before any status is reached;
		/// mutating it affects every caller.
		/// </summary>
		public static readonly Bip39RecoveryStatusCallbackArgs Starting = new Bip39RecoveryStatusCallbackArgs(CurrentMethodType.not_running, StatusType.starting, 0, 0, null, null, null, "STARTING");
		[DataMember]
		private string identifier { get; set; }
		[DataMember]
		public CurrentMethodType CurrentMethod { get; private set; }
		[DataMember]
		public StatusType Status { get; private set; }
		[DataMember]
		public BigInteger Depth { get; private set; }
		/// <summary>
		/// This number will increase with priors but it is as accurate as we can get it. The only change is this is pre-calculated and the other property returns with a total *greater* than EstimatedChecksNeeded.
		/// </summary>
		[DataMember]
		public BigInteger EstimatedChecksNeeded { get; private set; }
        [DataMember]
        public BigInteger StartingPoint { get; internal set; }
        [DataMember]
        public BigInteger TotalChecksMade { get; internal set; }
        [DataMember]
        public BigInteger? StartingIndex { get; internal set; }
        [DataMember]
        public BigInteger? EndingIndex { get; internal set; }
        [DataMember]
        public BigInteger? IndexCount { get; internal set; }
        public Bip39RecoveryStatusCallbackArgs() { }
        internal Bip39RecoveryStatusCallbackArgs(CurrentMethodType current_method, StatusType status, BigInteger depth, BigInteger estimated_checks_needed, BigInteger? starting_index = null, BigInteger? ending_index = null, BigInteger? index_count = null, string special_id = null)
		{
			// Identity depends only on this random 64-byte identifier, so copies that deserialize
			// with the same identifier compare equal and separate instances never do.
			if (special_id is null) { byte[] bytes = new byte[64]; rng.GetBytes(bytes); this.identifier = Convert.ToBase64String(bytes); }
			else { this.identifier = special_id; }
			this.CurrentMethod = current_method;
			this.Status = status;
			this.Depth = depth;
			this.EstimatedChecksNeeded = estimated_checks_needed;
            this.StartingIndex = starting_index;
            this.EndingIndex = ending_index;
            this.IndexCount = index_count;
        }
		/// <summary>
		/// This can be used to display progress. Parse it to a number then do GetDisplayNumerator/GetDisplayDenominator. It is a 'percent' at the end of the day.
		/// </summary>
		public BigInteger GetDisplayNumerator()
		{
            if (this.TotalChecksMade < this.StartingPoint) { return 0; }
            // Progress is clamped to the estimate, so 25 checks past a starting point against an
            // estimate of 20 shows 20/20.
            if (this.TotalChecksMade - this.StartingPoint > this.EstimatedChecksNeeded) { return this.EstimatedChecksNeeded; }
            return this.TotalChecksMade - this.StartingPoint;
        }
		/// <summary>
		/// Some forumulas requires passing an edge to find all checksums before recursing. This is why this make exist separate from 'EstimatedChecksNeeded'.
		/// </summary>
		public BigInteger GetDisplayDenominator()
		{
			return this.EstimatedChecksNeeded;
		}
		public double GetProgress()
		{
			// Returns NaN when the estimate and the numerator are both zero.
			return (double)this.GetDisplayNumerator() / (double)this.GetDisplayDenominator();
		}
		public string GetUiString(bool show_progress=true)
		{
            var sb = new StringBuilder();
            sb.Append(this.Status == StatusType.completing ? "Finishing " : "Running ");
			sb.Append(this.CurrentMethod.ToString().Replace('_', ' '));
			sb.Append(" search ");
			sb.Append('(');
			if (this.CurrentMethod == CurrentMethodType.user_defined_unsure_words_sweep) { sb.Append($"depth of {this.Depth} "); }
            if (this.IndexCount is BigInteger icount) { sb.Append($"on over {icount} indices"); }
            if (this.StartingIndex is BigInteger startidx) { sb.Append($", {(this.EndingIndex is BigInteger endidx ? $"{startidx}-{endidx}" : $"starting at {startidx}")}"); }
            sb.Append(')');
			sb.Append("...");
            if (show_progress)
			{
				BigInteger num = this.GetDisplayNumerator();
				BigInteger den = this.GetDisplayDenominator();
				// if final, do not even show 7-20
				if (this.Status == StatusType.completing && num >= den)
				{
					// do not show the number or divisor like Cancelling 7-20
				}
				else
				{
					sb.Append($" {num}/{den}");
				}
			}
			// Strips empty parentheses and double spaces left when optional parts are missing.
			return sb.ToString().Replace("()", null).Replace("  ", null);
		}
        public override bool Equals(object obj)
        {
            return obj is Bip39RecoveryStatusCallbackArgs args && args.identifier == this.identifier;
        }
        public override int GetHashCode()
        {
            return this.identifier.GetHashCode();
        }
    }
}
