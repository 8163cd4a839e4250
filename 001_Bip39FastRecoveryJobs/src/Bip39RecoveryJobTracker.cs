using System.Numerics;
using System.Runtime.Serialization;

namespace Bip39Fast.RecoveryJobs
{
    [DataContract]
    public class Bip39RecoveryJobTracker
    {
        internal EventHandler<Bip39RecoveryStatusCallbackArgs> ChronologicalCallback { get; set; }
        [DataMember]
        private int current_index { get; set; } = -1;
        [DataMember]
        private List<Bip39RecoveryStatusCallbackArgs> expected_callbacks { get; set; }
        internal void Reset(Bip39RecoveryJob job)
        {
            // order of expected callbacks
            this.expected_callbacks = job.Settings.Program.ExpectedCallbacks.ToList();
            // start over
            this.current_index = -1;
        }
        internal void Update(Bip39RecoveryStatusCallbackArgs args, ulong starting_point)
        {
            // set starting point
            args.StartingPoint = starting_point;
            // in some scenarios like instantiation, recovery could be totally dialed in so we will not have a callback expected at all
            var expected_index_level = this.expected_callbacks.IndexOf(args);
            if (expected_index_level == -1) { throw new Exception($"{nameof(Bip39RecoveryJobTracker)}: Internal error."); }
            // load all skipped statuses as completed
            while (this.current_index < expected_index_level) { this.current_index++; this.ChronologicalCallback?.Invoke(this, this.expected_callbacks[this.current_index]); }
        }
        internal void Update(Bip39TotalDurationCallbackArgs args)
        {
            // set the total checks made on the current state
            this.expected_callbacks[this.current_index].TotalChecksMade = args.AttemptsMade;
            this.ChronologicalCallback?.Invoke(this, this.expected_callbacks[this.current_index]);
        }
        public Bip39RecoveryStatusCallbackArgs SetTotalChecksMade(ulong number_of_checks_made)
        {
            // not yet started
            if (this.current_index == -1) { return Bip39RecoveryStatusCallbackArgs.Starting; }
            // set the total checks made on the current state
            this.expected_callbacks[this.current_index].TotalChecksMade = number_of_checks_made;
            return this.expected_callbacks[this.current_index];
        }
        public Bip39RecoveryStatusCallbackArgs SetStartingPoint(ulong starting_point)
        {
            // not yet started
            if (this.current_index == -1) { return Bip39RecoveryStatusCallbackArgs.Starting; }
            // set the starting point on the current state
            this.expected_callbacks[this.current_index].StartingPoint = starting_point;
            return this.expected_callbacks[this.current_index];
        }
    }
}
