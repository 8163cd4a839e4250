/*
 * Runs one brute-force mnemonic search and keeps the state needed to save and resume it. A
 * subclass supplies IsMatch, which the search calls from several threads with each candidate.
 * IsMatch calls Count, which tallies attempts and fires the settings' duration callback every
 * CallbackInterval candidates. Run needs the storing, completion and thread settings; it runs the
 * search, then finalizes and stores any result. Stop kills the search and waits for Run to clear
 * it, while BaseConverter reads the saved recovery_job number to pick the concrete class to load.
 */
using Bip39Fast.RecoveryCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Bip39Fast.RecoveryJobs
{
    [DataContract]
    [JsonConverter(typeof(BaseConverter))]
    public abstract class Bip39RecoveryJob
    {
        public enum RecoveryJobType
        {
            banano
        }

        [DataMember]
        public Bip39RecoverySettings Settings { get; private set; }
        /// <summary>
        /// Set only while Run is searching; Stop relies on Run setting it back to null.
        /// </summary>
        private Bip39BruteForceRecovery recovery;
        [DataMember]
        public ulong ProcessedCount { get => this.processed_count; protected set => this.processed_count = value; }
        private ulong processed_count;
        [DataMember]
        protected Stopwatch stop_watch { get; private set; } = new Stopwatch();
        [DataMember]
        public Bip39RecoveryJobTracker tracker { get; private set; } = new Bip39RecoveryJobTracker();
        [DataMember]
        public RecoveryJobType? recovery_job { get; protected set; }
        public abstract bool IsMatch(int[] mnemonic, uint? index);

        [DataMember]
		public Bip39RecoveryStatusCallbackArgs LastStatus { get; private set; }
		public Bip39RecoveryJob() { }
		public Bip39RecoveryJob(Bip39RecoverySettings settings, RecoveryJobType type)
		{
            // Each required setting is checked here so Run and Count can use them without null
            // checks. A CallbackInterval of 0 is refused because Count takes the count modulo it.
            if (settings is null) { throw new ArgumentNullException(nameof(settings), $"{nameof(settings)} cannot be null."); }
            if (settings.CorruptMnemonic is null) { throw new ArgumentException($"{nameof(settings)}.{nameof(settings.CorruptMnemonic)} cannot be null.", nameof(settings)); }
            if (settings.Target is null) { throw new ArgumentException($"{nameof(settings)}.{nameof(settings.Target)} cannot be null.", nameof(settings)); }
            if (settings.CallbackInterval == 0) { throw new ArgumentException($"{nameof(settings)}.{nameof(settings.CallbackInterval)} cannot be 0.", nameof(settings)); }
            if (settings.ExpectedOutput is null) { throw new ArgumentException($"{nameof(settings)}.{nameof(settings.ExpectedOutput)} cannot be null.", nameof(settings)); }
            this.Settings = settings;
            this.recovery_job = type;
		}
        public virtual void FinalizeResult(Bip39RecoveryResultArgs args) { }
        public async Task Stop()
        {
            if (this.recovery is null) { throw new Exception("Recovery is not running."); }
            this.recovery.Kill();
            // this should almost never be infinite
            await Task.Run(() =>
            {
                // Polls every 10 ms until Run clears the field after the killed search returns.
                while (this.recovery is not null) { Thread.Sleep(10); }
            });
        }
        public void UpdateLastStatus(object sender, Bip39RecoveryStatusCallbackArgs args) { this.LastStatus = args; }
		public Bip39RecoveryResultArgs Run()
		{
			if (this.Settings.StoreResults is null) { throw new Exception($"{nameof(Run)} This method cannot be ran without a {nameof(Bip39RecoverySettings.StoreResults)} Action set."); }
			if (this.Settings.FlagAsComplete is null) { throw new Exception($"{nameof(Run)} This method cannot be ran without a {nameof(Bip39RecoverySettings.FlagAsComplete)} Action set."); }
			if (this.Settings.Threads is null) { throw new Exception($"{nameof(Run)} This method cannot be ran without {nameof(Bip39RecoverySettings.Threads)} set."); }
			this.stop_watch.Start();
			this.recovery = new Bip39BruteForceRecovery();
			// The search gets the plain words, a view of the settings' program, this job's IsMatch
			// and ProcessedCount. That count is already nonzero for a job that ran before or was
			// loaded with one.
			var result = this.recovery.CheckRangeMultithread(
				this.Settings.CorruptMnemonic.Select(x => x.Word).ToArray(),
				this.Settings.Program.View(),
				this.IsMatch,
				this.Settings.Threads.Value,
				this.ProcessedCount);
			this.stop_watch.Stop();
			// A killed run is not flagged complete, so the same job can be started again.
			if (!this.recovery.IsKilled) { this.Settings.FlagAsComplete(); } // if stopped, we probably want to run through again
            // set recovery to null before storing results in case they wish to restart recovery. we want to be able to restart
            this.recovery = null;
            if (result is not null)
			{
                // FinalizeResult runs before StoreResults so a subclass can adjust the result that
                // gets stored.
                this.FinalizeResult(result);
                this.Settings.StoreResults(result);
			}
			return result;
		}
		protected void Count()
		{
			// IsMatch runs on several threads at once, so the count is raised atomically.
			var total = Interlocked.Increment(ref this.processed_count);
            // With the default interval of 4391, the callback fires at counts 4391, 8782 and so
            // on. It reports ProcessedCount, which other threads may already have raised past
            // total.
            if (total % (ulong)this.Settings.CallbackInterval == 0)
			{
				this.Settings.TotalDurationCallback?.Invoke(this, new Bip39TotalDurationCallbackArgs(this.stop_watch.Elapsed, this.ProcessedCount));
			}
        }
    }
    internal class Bip39RecoveryJobContractResolver : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            // A concrete job class gets no converter, so loading BananoBip39RecoveryJob with these
            // settings uses default reading rather than BaseConverter.
            if (typeof(Bip39RecoveryJob).IsAssignableFrom(objectType) && !objectType.IsAbstract) { return null; }
            return base.ResolveContractConverter(objectType);
        }
    }
    internal class BaseConverter : JsonConverter
    {
        private static JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings { ContractResolver = new Bip39RecoveryJobContractResolver() };

        public override bool CanConvert(Type objectType) => objectType == typeof(Bip39RecoveryJob);
        /// <summary>
        /// Writing is left to the default serializer, so WriteJson is not called.
        /// </summary>
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) { throw new NotSupportedException(); }
        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);
            // The recovery_job value is read as a number, matching the enum's integer value; any
            // other value throws NotSupportedException.
            switch (jo["recovery_job"].Value<int>())
            {
                case (int)Bip39RecoveryJob.RecoveryJobType.banano:
                    return JsonConvert.DeserializeObject<BananoBip39RecoveryJob>(jo.ToString(), SpecifiedSubclassConversion);
                default: throw new NotSupportedException();
            }
        }
    }
}
