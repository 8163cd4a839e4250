/*
 * Estimates how many vanity checks fit in a time span. It times one dummy CPU run of 200,000
 * iterations against a single test pattern on a background task.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.VanityGenerators;
using Nano.Net;
using System.Numerics;
using System.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Data.State.Vanity
{
    public class VanityGenBenchmark
    {
        Task benchmark = null!;
        private const uint PER = 200_000;
        private TimeSpan? per_benchmark = null;

        private BananoVanityGen generator = new();

        public void InitBenchmark()
        {
            if (benchmark != null)
                return;
            // Only the first call starts the benchmark. Until the task finishes, per_benchmark
            // stays null and GetEstimatedChecks returns null.
            benchmark = Task.Run(() => { per_benchmark = RunBenchmark(PER); });
        }

        /// <summary>
        /// Scales linearly: if 200,000 checks took 2 seconds, a 10 second span gives 10 / 2 *
        /// 200,000 = 1,000,000.
        /// </summary>
        public double? GetEstimatedChecks(TimeSpan over)
            => per_benchmark == null ? null : over / per_benchmark.Value * PER;

        private TimeSpan RunBenchmark(uint iterations)
        {
            var queries = new Queries.VanityQueryList(new Queries.VanityQuery[]
            {
                new() { VanityRegex = Utility.Regex.RegexGenDescription.FromRaw("test") }
            });
            var start = DateTime.Now;
            generator.RunVanityCpu(queries, 0, new(), iterations, true);
            return DateTime.Now - start;
        }
    }
}
