/*
 * Runs one vanity search at a time and remembers its last method, target type, queries and result
 * bucket so the search can be restarted. Start builds settings whose success callback records each
 * found result and drops the matched query, then runs the generator on a background task. Stop
 * blocks until the generator's worker loop has ended.
 */
using Bip39Fast.RecoveryCore;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Services;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Nano.Net;

namespace Renbelia.Allatec.Vault.Data.State.Vanity
{
    public class VanityGenManager
    {
        private VanityGenerator generator = null!;
        private Task search = null!;

        public int Threads { get; set; } = RuntimeState.GetRecommendedThreadCount();

        public bool IsRunning => generator != null && generator.IsRunning;

        private VanityGenSettings.ComputeMethod? last_method = null;
        private VaultItemType last_type;
        private VanityQueryList last_queries = null!;
        private VanityGenResults last_bucket = null!;

        /// <summary>
        /// Needs an earlier Start, or Resume throws. It refreshes the running queries in the app
        /// state first, then resumes with the list stored there for the last type instead of the
        /// remembered last_queries.
        /// </summary>
        public void Restart(AppData app_data)
        {
            Stop();
            app_data.State.UpdateRunningVanityQueries();
            Resume(app_data.State.Runtime.RunningVanities[last_type]);
        }

        private void Resume(VanityQueryList last_queries)
        {
            if (!last_method.HasValue)
                throw new Exception("Cannot resume, this has not been started previously.");
            if (IsRunning)
                throw new Exception("Cannot resume, the generator is already running.");

            Start(last_method.Value, last_type, last_queries, last_bucket);
        }

        public void Start(
            VanityGenSettings.ComputeMethod method,
            VaultItemType type,
            VanityQueryList queries,
            VanityGenResults bucket)
        {
            // Cannot have multiple attempts running.
            if (IsRunning)
                return;

            // Threads sets the size of the generator's worker array, so zero would leave it with
            // no workers.
            if (Threads == 0)
                throw new Exception("Cannot run with Threads set to 0.");

            generator = VanityGenerator.FromTarget(type);

            last_method = method;
            last_type = type;
            last_queries = queries;
            last_bucket = bucket;

            var settings = new VanityGenSettings()
            {
                SuccessCallback = r =>
                {
                    // Only a newly added result removes its query; a result the bucket already
                    // held leaves the query in place.
                    bucket.Add(r, out var added);
                    if (added)
                        queries.TryRemove(r.Vanity);
                },
                Method = method,
                Target = type,
                Threads = Threads
            };

            search = Task.Run(() => generator.Run(queries, settings));
        }

        public void Stop()
        {
            if (!IsRunning)
                return;

            // Blocks until the generator's worker loop has set its killed flag.
            generator.Stop();
            search.Dispose();
            search = null!;
            generator = null!;
        }
    }
}
