/*
 * Describes one regex-based address search: its pattern, how it was built, a readable requirements
 * text, and the digit count and base used to estimate how long a match takes. Setting Regex
 * compiles the pattern once and IsMatch reuses it, so a pattern must be set before matching.
 * Combine merges several descriptions into a single pattern of lookaheads that an address must
 * satisfy all at once. The RegexOdds helpers turn digit count, base, thread count and a
 * benchmark's check rate into a probability or an ETA string.
 */
using Bip39Fast.RecoveryCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Renbelia.Allatec.Vault.Shared.General.RegexEntry;

namespace Renbelia.Allatec.Vault.Utility.Regex
{
    [DataContract]
    public class RegexGenDescription : ICloneable
    {
        /// <summary>
        /// Kept in step with regex_backing by the Regex setter; it is null while no pattern is set.
        /// </summary>
        System.Text.RegularExpressions.Regex compiled_regex;
        string regex_backing;
        [DataMember]
        public List<IRegexSearch> Searches { get; set; } = new List<IRegexSearch>();
        [DataMember]
        public string Method { get; set; } = null;
        [DataMember]
        public string InputText { get; set; } = null;
        [DataMember]
        public string Regex
        {
            get { return regex_backing; }
            // An unchanged value skips recompiling, and null clears the compiled regex. The
            // backing field is assigned after compiling, so a pattern the Regex constructor
            // rejects throws and leaves the previous pattern in place.
            set
            {
                if (value == regex_backing) return;
                compiled_regex = value != null ? new System.Text.RegularExpressions.Regex(value, RegexOptions.Compiled) : null;
                regex_backing = value;
            }
        }
        [DataMember]
        public int? EtaDigitCount { get; set; } = null;
        [DataMember]
        public double? EtaBase { get; set; } = null;
        [DataMember]
        public string RequirementsDescription { get; set; } = null;
        [DataMember]
        public string Fuzzy { get; set; } = null;

        /// <summary>
        /// Two nulls are equal; otherwise the result comes from Equals.
        /// </summary>
        public static bool operator ==(RegexGenDescription? a, RegexGenDescription? b)
        {
            if (a is not null) return a.Equals(b);
            return b is null;
        }

        public static bool operator !=(RegexGenDescription? a, RegexGenDescription? b)
        {
            if (a is not null) return !a.Equals(b);
            return b is not null;
        }

        /// <summary>
        /// Compares six fields; Searches and Fuzzy play no part in equality.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            var other = obj as RegexGenDescription;
            if (other is null) return false;
            return other.Method == this.Method && other.InputText == this.InputText && other.Regex == this.Regex &&
                other.EtaDigitCount == this.EtaDigitCount && other.EtaBase == this.EtaBase && other.RequirementsDescription == this.RequirementsDescription;
        }

        /// <summary>
        /// Hashes a subset of the fields that Equals compares, so equal descriptions always get
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return (Method?.GetHashCode() ?? 0) ^ (InputText?.GetHashCode() ?? 0) ^ (Regex?.GetHashCode() ?? 0);
        }

        public bool IsMatch(string address) => compiled_regex.IsMatch(address);

        public string GetRegexEtaString(Data.State.Vanity.VanityGenBenchmark benchmark, int threads) => EtaDigitCount is null ||
            EtaBase is null ? "N/A" : RegexOdds.GetEtaString(benchmark, EtaDigitCount.Value, EtaBase.Value, threads);

        public double? GetRegexOdds(int threads)
        {
            if (EtaDigitCount is null || EtaBase is null) return null;
            return RegexOdds.Odds(EtaDigitCount.Value, EtaBase.Value, threads);
        }

        public string GetPreviewAddress(BaseRegexSearchSettings s, char replacement) => IRegexSearch.GetPreviewAddress(Searches, s, replacement);

        /// <summary>
        /// An empty sequence gives null, and a single item is returned as the same instance, not a
        /// copy. For A (Method Prefix, Regex ^ab, 2 digits, base 16, requirement "Starts ab") and B
        /// (Suffix, cd$, 2 digits, base 16, "Ends cd"), the result has Method
        /// Combine(Prefix,Suffix), Regex (?=^ab)(?=cd$), 4 digits, base 16 and requirement "Starts
        /// ab, Ends cd".
        /// </summary>
        public static RegexGenDescription? Combine(IEnumerable<RegexGenDescription> responses)
        {
            if (!responses.Any()) return null;
            if (responses.Count() == 1) return responses.First();

            RegexGenDescription? combined = null;
            foreach (var res in responses)
            {
                if (combined is null)
                {
                    // Clone already copies the searches, so they are not added again here.
                    combined = res.Clone();
                    combined.Method = "Combine(" + res.Method;
                    combined.Regex = "(?=" + res.Regex + ")";
                    combined.EtaDigitCount = res.EtaDigitCount;
                    combined.EtaBase = res.EtaBase;
                    combined.RequirementsDescription = res.RequirementsDescription + ",";

                    continue;
                }

                combined.Method += "," + res.Method;
                combined.Regex += "(?=" + res.Regex + ")";
                // A null digit count or base in the accumulated result makes the whole combination
                // null. A missing count in one item turns the sum null, so this triggers on the
                // next item.
                if (combined.EtaBase is null || combined.EtaDigitCount is null) return null;
                if (combined.EtaDigitCount is not null) combined.EtaDigitCount = combined.EtaDigitCount + res.EtaDigitCount;
                // The base of the latest item replaces the previous one, while digit counts are
                // summed.
                if (combined.EtaBase is not null) combined.EtaBase = res.EtaBase;
                combined.RequirementsDescription += " " + res.RequirementsDescription + ",";
                combined.Searches.AddRange(res.Searches);

            }
            combined.Method += ")";
            // Drops the trailing comma left after the last requirement.
            combined.RequirementsDescription = combined.RequirementsDescription[0..^1];
            return combined;
        }

        public static RegexGenDescription FromRaw(string regex)
        {
            // The pattern is trimmed and lower-cased, while the requirements text keeps the raw
            // input.
            var r = new RegexGenDescription() { Method = "Regex", InputText = regex.Trim().ToLower() };
            r.Regex = r.InputText;
            r.RequirementsDescription = "Regex: " + regex;
            return r;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        /// <summary>
        /// Fuzzy is not copied. Each search is cloned into a new list, and setting Regex compiles
        /// the pattern again for the copy.
        /// </summary>
        public RegexGenDescription Clone()
        {
            var d = new RegexGenDescription();
            d.Method = Method;
            d.InputText = InputText;
            d.Regex = this.Regex;
            d.EtaDigitCount = EtaDigitCount;
            d.EtaBase = EtaBase;
            d.RequirementsDescription = RequirementsDescription;
            foreach (var search in Searches)
            {
                d.Searches.Add(search.Clone());
            }
            return d;
        }
    }


    internal static class RegexOdds
    {
        /// <summary>
        /// Each pass adds the chance of a hit at one more position with odds 1/base_, giving
        /// 1-(1-1/base_)^digit_count before the linear scaling by threads. With base 16 and 2
        /// digits this is 0.0625, then 0.1211.
        /// </summary>
        public static double Odds(int digit_count, double base_, int threads)
        {
            double odds = 0d;

            // Chance is higher for more digits.
            for (int i = 0; i < digit_count; i++)
            {
                odds += (1d - odds) * 1d / base_;
            }

            return odds * threads;
        }
        /// <summary>
        /// Gives the chance of at least one hit over the checks estimated for "over", as
        /// 1-(1-p)^checks; null when the benchmark has no estimate.
        /// </summary>
        public static double? Odds(Data.State.Vanity.VanityGenBenchmark benchmark, int digit_count, double base_, TimeSpan over, int threads)
        {
            var hit_chance = Odds(digit_count, base_, threads);
            var over_estimate = benchmark.GetEstimatedChecks(over);

            if (over_estimate is null) return null;

            var odds = Math.Pow(1 - hit_chance, over_estimate.Value);
            return 1 - odds;
        }
        public static TimeSpan? GetEta(Data.State.Vanity.VanityGenBenchmark benchmark, int digit_count, double base_, int threads)
        {
            var hit_chance = Odds(digit_count, base_, threads);
            var h1_estimate = benchmark.GetEstimatedChecks(TimeSpan.FromHours(1));

            if (h1_estimate is null) return null;       //benchmark hasn't run yet.

            // Expected hours are the inverse of hits per hour: a per-check chance of 0.001 and
            // 1,000,000 checks an hour give 1000 hits, so 0.001 hours or 3.6 seconds.
            var one_hour_chance = hit_chance * (double)h1_estimate;
            var hours = 1 / one_hour_chance;
            if (hours > TimeSpan.MaxValue.TotalHours) return null;      //Avoid overflow.
            return TimeSpan.FromHours(hours);
        }
        public static string GetEtaString(Data.State.Vanity.VanityGenBenchmark benchmark, int digit_count, double base_, int threads)
        {
            var eta = GetEta(benchmark, digit_count, base_, threads);
            if (eta is null) return "N/A";
            // Treats an ETA too large to scale by the thread count as unavailable.
            if (TimeSpan.MaxValue.TotalSeconds / threads <= eta.Value.TotalSeconds) return "N/A";
            // Picks the largest unit whose value exceeds 1, printed with up to two decimals, so 36
            // hours gives "1.5 Days".
            if (eta.Value.TotalDays / 365 > 1) return (eta.Value.TotalDays / 365).ToString("0.##") + " Years";
            if (eta.Value.TotalDays > 1) return eta.Value.TotalDays.ToString("0.##") + " Days";
            if (eta.Value.TotalHours > 1) return eta.Value.TotalHours.ToString("0.##") + " Hours";
            if (eta.Value.TotalMinutes > 1) return eta.Value.TotalMinutes.ToString("0.##") + " Minutes";
            return eta.Value.TotalSeconds.ToString("0.##") + " Seconds";
        }
    }
}
