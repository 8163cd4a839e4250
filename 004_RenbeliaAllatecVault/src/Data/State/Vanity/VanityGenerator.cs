/*
 * Provides the base for vanity search engines. Run stores the settings and enters
 * RunVanityMultithread, which keeps one task per configured thread running RunVanityCpu, passes
 * each non-null result to SuccessCallback and restarts finished tasks, polling every 10 ms. Stop,
 * called from another thread, sets kill, then waits until the loop has drained its tasks and set
 * killed. It then resets both flags so the instance can run again, and the flags are volatile
 * because different threads write and read them.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Data.State.Vanity.Queries;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity;
using Renbelia.Allatec.Vault.Shared.Data.State.Vanity.VanityGenerators;
using Renbelia.Allatec.Vault.Shared.Services.Interfaces;
using Nano.Net;
using System.Collections.Concurrent;
using System.Numerics;
using System.Security.Cryptography;
using System.Threading;
using Bip39Fast.RecoveryCore;

namespace Renbelia.Allatec.Vault.Data.State.Vanity
{
    public abstract class VanityGenerator
    {
        private VanityGenSettings settings;
        public bool IsRunning => is_running;
        private volatile bool is_running;

        /// <summary>
        /// Protected, so derived searches can read it and end their own loops.
        /// </summary>
        protected volatile bool kill;
        private volatile bool killed;
        public static VaultItemType[] SupportedTypes = new VaultItemType[]
        {
            VaultItemType.Nano
        };

        /// <summary>
        /// Banano and Nano both map to BananoVanityGen; any other type throws.
        /// </summary>
        public static VanityGenerator FromTarget(VaultItemType type)
        {
            if (type == VaultItemType.Banano)
                return new BananoVanityGen();
            if (type == VaultItemType.Nano)
                return new BananoVanityGen();
            throw new Exception($"{typeof(VanityGenerator)}: Target type of {type} is not supported.");
        }

        /// <summary>
        /// If not stopped, it will never return.
        /// </summary>
        public void Run(VanityQueryList queries, VanityGenSettings settings)
        {
            this.settings = settings;
            is_running = true;
            RunVanityMultithread(queries, settings.Threads);
        }

        /// <summary>
        /// Waits on killed, which only the end of RunVanityMultithread sets, so it must follow a
        /// Run in progress; VanityGenManager checks IsRunning before calling it.
        /// </summary>
        public void Stop()
        {
            kill = true;
            while (!killed)
                Thread.Sleep(40);
            Thread.Sleep(10);
            kill = false;
            killed = false;

            is_running = false;
        }

        public abstract NewVaultItemArgs? RunVanityCpu(
            VanityQueryList queries,
            int thread_id,
            VanityGenSettings settings,
            uint max_index = uint.MaxValue,
            bool dummy = false);

        public void RunVanityMultithread(VanityQueryList queries, int thread_count)
        {
            int thread_id = 0;
            // Slots start null and are filled on the first pass. With thread_count 0 the outer
            // loop only sleeps until kill is set.
            var threads = new Task<NewVaultItemArgs>[thread_count];
            do
            {
                for (int i = 0; i < threads.Length; i++)
                {
                    // Initialize thread.
                    if (threads[i] == null)
                    {
                        // Each task gets the next thread id from the shared counter, taken atomically
                        // since the tasks start concurrently.
                        threads[i] = new(() => RunVanityCpu(queries, Interlocked.Increment(ref thread_id) - 1, settings, uint.MaxValue));
                        threads[i].Start();
                    }

                    // Handle thread ending.
                    if (threads[i].IsCompleted)
                    {
                        // On success.
                        if (threads[i].Result != null)
                        {
                            int index = i;
                            settings.SuccessCallback?.Invoke(threads[index].Result);
                        }

                        threads[i].Dispose();
                        // Replace.
                        threads[i] = new(() => RunVanityCpu(queries, thread_id++, settings, uint.MaxValue));
                        threads[i].Start();
                    }
                }
                Thread.Sleep(10);
            } while (!kill);

            // Pause main thread so that canceled threads can fully exit.
            bool are_incomplete;
            // After kill, checks every 20 ms until every started task has completed, so that the
            // Dispose calls below never meet a running task.
            do
            {
                are_incomplete = false;
                for (int i = 0; i < threads.Length; i++)
                    if (threads[i] != null && !threads[i].IsCompleted)
                        are_incomplete = true;
                Thread.Sleep(20);
            } while (are_incomplete);


            for (int i = 0; i < threads.Length; i++)
            {
                threads[i].Dispose();
            }

            // Set last, so the waiting Stop call is released only after every task has been
            // disposed.
            killed = true;
        }
    }
}
