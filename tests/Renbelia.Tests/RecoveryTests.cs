using Bip39Fast;
using Bip39Fast.RecoveryCore;
using Bip39Fast.RecoveryJobs;
using dotnetstandard_bip39;
using Newtonsoft.Json;
using static Bip39Fast.Bip39RecoveryWord;

namespace Renbelia.Tests
{
    public class RecoveryTests
    {
        private const string ENTROPY = "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef";
        private static readonly string MNEMONIC = new BIP39().EntropyToMnemonic(ENTROPY, BIP39Wordlist.English);
        private static readonly string ADDRESS = new Nano.Net.Account(ENTROPY, 0, "ban").Address;

        /// <summary>
        /// "battle" misspelled as "batle"; "hamster" entered as "hammer" and marked unsure.
        /// </summary>
        private static Bip39RecoveryWord[] Damaged()
        {
            // These asserts fail if ENTROPY ever puts other words at positions 3 and 7, instead of
            // the test silently damaging different words.
            var words = MNEMONIC.Split(' ').Select(x => new Bip39RecoveryWord(x, ConfidenceLevel.sure)).ToArray();
            Assert.Equal("battle", words[3].Word);
            Assert.Equal("hamster", words[7].Word);
            words[3].Word = "batle";
            words[7] = new Bip39RecoveryWord("hammer", ConfidenceLevel.Unknown);
            return words;
        }

        private static (Bip39RecoveryJob Job, List<Bip39RecoveryResultArgs> Stored, List<bool> Completed) NewJob(Bip39RecoveryJob job = null)
        {
            // callback_interval 1 makes the duration callback report every attempt count, and the
            // stop tests wait on exact counts.
            job ??= new BananoBip39RecoveryJob(Damaged(), Bip39Language.English, ADDRESS, 0, callback_interval: 1);
            var stored = new List<Bip39RecoveryResultArgs>();
            var completed = new List<bool>();
            job.Settings.StoreResults = stored.Add;
            job.Settings.FlagAsComplete = () => completed.Add(true);
            return (job, stored, completed);
        }

        [Fact]
        public async Task DamagedMnemonic_IsRecovered_WithStatusesInProgramOrder()
        {
            var (job, stored, completed) = NewJob();
            var manager = new Bip39RecoveryManager { Threads = 2 };
            var seen = new List<Bip39RecoveryStatusCallbackArgs>();
            manager.Start(job);
            // This handler is added after Start, so statuses raised before it are not seen. Only
            // the order of the statuses that are seen is checked.
            manager.StatusCallback += (_, status) => { lock (seen) { seen.Add(status); } };
            var result = await manager.Result;

            Assert.Equal(MNEMONIC, Words.MnemonicToString(result.Mnemonic, Bip39Language.English));
            Assert.Equal(0u, result.Index);
            Assert.Same(result, Assert.Single(stored));
            Assert.Single(completed);
            // found by the single word substitution, after the fuzzy match of "batle" ran through
            var expected = job.Settings.Program.ExpectedCallbacks.ToList();
            Assert.Equal(Bip39RecoveryStatusCallbackArgs.CurrentMethodType.single_word_substitution, manager.Status.CurrentMethod);
            Assert.Equal(2, expected.IndexOf(manager.Status));
            var order = seen.Select(x => expected.IndexOf(x)).ToList();
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(x => x), order);
        }

        [Fact]
        public async Task StoppedJob_IsNotComplete_AndResumesFromItsSavedCount()
        {
            // An uninterrupted single-thread run gives the reference count for a job that is never
            // stopped.
            var fresh = NewJob();
            var manager = new Bip39RecoveryManager { Threads = 1 };
            manager.Start(fresh.Job);
            await manager.Result;
            ulong full_count = fresh.Job.ProcessedCount;

            var (job, stored, completed) = NewJob();
            // the third check holds the search until it is being stopped
            using var reached = new ManualResetEventSlim();
            using var release = new ManualResetEventSlim();
            // The worker blocks inside its third check until released. With one thread and a
            // callback interval of 1, AttemptsMade reaches 3 exactly once, so the saved count is
            // 3.
            job.Settings.TotalDurationCallback += (_, args) => { if (args.AttemptsMade == 3) { reached.Set(); release.Wait(); } };
            manager.Start(job);
            reached.Wait();
            // Stop is requested while the worker is still held. The returned task is awaited only
            // after release, because the held worker cannot finish its check before then.
            var stopping = manager.Stop();
            release.Set();
            await stopping;
            Assert.Empty(stored);
            Assert.Empty(completed);
            ulong saved_count = job.ProcessedCount;
            Assert.Equal(3ul, saved_count);

            // The JSON round trip stands in for saving and loading the job. NewJob then attaches
            // fresh StoreResults and FlagAsComplete lists to the reloaded copy.
            var reloaded = NewJob(JsonConvert.DeserializeObject<Bip39RecoveryJob>(JsonConvert.SerializeObject(job)));
            Assert.Equal(saved_count, reloaded.Job.ProcessedCount);
            manager.Start(reloaded.Job);
            var result = await manager.Result;

            Assert.Equal(MNEMONIC, Words.MnemonicToString(result.Mnemonic, Bip39Language.English));
            Assert.Single(reloaded.Completed);
            // the candidates already checked were not checked again
            Assert.Equal(full_count, reloaded.Job.ProcessedCount);
        }

        [Fact]
        public async Task JobStoppedAtItsMatch_StopsOnceItsResultIsStored()
        {
            var fresh = NewJob();
            var manager = new Bip39RecoveryManager { Threads = 1 };
            manager.Start(fresh.Job);
            await manager.Result;

            var (job, stored, _) = NewJob();
            // the matching check is held until the job is being stopped, and its result is stored
            // once the stop has ended (or after 2 s)
            using var reached = new ManualResetEventSlim();
            using var release = new ManualResetEventSlim();
            Task stopping = null;
            // The uninterrupted run's ProcessedCount is the attempt count at which this job
            // reaches its match.
            job.Settings.TotalDurationCallback += (_, args) => { if (args.AttemptsMade == fresh.Job.ProcessedCount) { reached.Set(); release.Wait(); } };
            // StoreResults waits until the Stop task has completed, or at most 2 s since SpinUntil
            // then gives up, and stores the result either way. The single stored result shows that
            // a match already being checked is kept even though the job was stopped.
            job.Settings.StoreResults = result => { SpinWait.SpinUntil(() => stopping.IsCompleted, 2000); stored.Add(result); };
            manager.Start(job);
            reached.Wait();
            stopping = manager.Stop();
            release.Set();
            await stopping;
            Assert.Single(stored);
            Assert.False(manager.IsRunning);
        }

        [Fact]
        public void EachStepsEstimate_IsTheChecksItMakes_WhenTheLastWordIsUnknown()
        {
            var words = MNEMONIC.Split(' ').Select(x => new Bip39RecoveryWord(x, ConfidenceLevel.sure)).ToArray();
            // Word 5 is left empty and the last word is pushed off the wordlist, which gives the
            // two steps checked below.
            words[5] = new Bip39RecoveryWord("", ConfidenceLevel.empty);
            words[23].Word += "x";
            var checks = new Dictionary<Bip39RecoveryStatusCallbackArgs, long>();
            Bip39RecoveryStatusCallbackArgs current = null;
            var program = Bip39BruteForceRecoveryProgram.CreateStandardProgram(words, Bip39Language.English, 0, ConfidenceLevel.sure, (_, status) => current = status);
            // The check always returns false, so every candidate of every step runs. Each check is
            // counted against the status reported most recently.
            new Bip39BruteForceRecovery().CheckRangeMultithread(words.Select(x => x.Word).ToArray(), program.View(), (_, _) =>
            {
                checks[current] = checks.GetValueOrDefault(current) + 1;
                return false;
            }, 1, 0);

            Assert.Equal(2, program.View().Count);
            foreach (var step in program.View()) { Assert.Equal(step.Starting.EstimatedChecksNeeded, checks[step.Starting]); }
        }

        [Fact]
        public void Job_RefusesAnAddressThatIsNotBanano()
        {
            var nano = new Nano.Net.Account(ENTROPY, 0).Address;
            Assert.Throws<ArgumentException>(() => new BananoBip39RecoveryJob(Damaged(), Bip39Language.English, nano, 0));
            // one changed character breaks the address checksum
            var changed = ADDRESS[..^1] + (ADDRESS[^1] == '1' ? '3' : '1');
            Assert.Throws<ArgumentException>(() => new BananoBip39RecoveryJob(Damaged(), Bip39Language.English, changed, 0));
        }

        [Fact]
        public void KnownSeedAndMnemonic_GiveTheirKnownAddresses()
        {
            // the all-zero seed's account 0, and its 24-word mnemonic
            const string SEED_0 = "3i1aq1cchnmbn9x5rsbap8b15akfh7wj7pwskuzi7ahz8oq6cobd99d4r3b7";
            var zero = new BIP39().EntropyToMnemonic(new string('0', 64), BIP39Wordlist.English);
            Assert.Equal(string.Join(' ', Enumerable.Repeat("abandon", 23).Append("art")), zero);
            Assert.Equal("ban_" + SEED_0, Renbelia.Allatec.Vault.Shared.Data.State.Vanity.NewBananoAccountArgs.FromSeed(new string('0', 64), 0).Account.Address);
            Assert.Equal("nano_" + SEED_0, Renbelia.NanoExtensions.FromMnemonic(zero, BIP39Wordlist.English, 0).Address);
            var job = new BananoBip39RecoveryJob(Damaged(), Bip39Language.English, "ban_" + SEED_0, 0);
            Assert.True(job.IsMatch(zero.Split(' ').Select(x => Array.IndexOf(NBitcoin.Wordlist.English.GetWords().ToArray(), x)).ToArray(), 0));
            // a wrong checksum word
            Assert.ThrowsAny<FormatException>(() => Renbelia.NanoExtensions.FromMnemonic(zero.Replace("art", "zoo"), BIP39Wordlist.English, 0));
            Assert.False(new BIP39().ValidateMnemonic(zero.Replace("art", "zoo"), BIP39Wordlist.English));
        }
    }
}
