using Bip39Fast.RecoveryCore;

#nullable enable

namespace Bip39Fast.RecoveryJobs
{
    public class Bip39RecoveryManager
    {
        private Bip39RecoveryJob? job;
        private Task<Bip39RecoveryResultArgs>? task;
        public EventHandler<Bip39RecoveryStatusCallbackArgs> StatusCallback
        {
            // Throws NullReferenceException when no job is set, because the handler lives on the
            // job's tracker.
            get { return this.job!.tracker.ChronologicalCallback; }
            set { this.job!.tracker.ChronologicalCallback = value; }
        }
        public int? Threads { get; set; }
        public Bip39RecoveryJob? RunningJob => this.job;
        public bool IsRunning => this.task is not null && !this.task.IsCompleted;
        public bool HasJob => this.job is not null;
        public Task<Bip39RecoveryResultArgs>? Result => this.task;
        /// <summary>
        /// Reading Status writes the current processed count into the tracker's active entry as a
        /// side effect.
        /// </summary>
        public Bip39RecoveryStatusCallbackArgs Status => this.job is not null ? this.job.tracker.SetTotalChecksMade(this.job.ProcessedCount) : Bip39RecoveryStatusCallbackArgs.Starting;
        public bool IsJobRunning(Bip39RecoveryJob job)
        {
            return object.ReferenceEquals(this.job, job) && this.IsRunning;
        }
        private void StatusCallback_(object? sender, Bip39RecoveryStatusCallbackArgs args)
        {
            Console.WriteLine($"{args.Status} {args.CurrentMethod} depth={args.Depth} estimated_attempts={args.EstimatedChecksNeeded}");
            // The processed count at the moment a status begins becomes its StartingPoint, which
            // progress display subtracts.
            this.job!.tracker.Update(args, this.job!.ProcessedCount);
        }
        private void TotalDurationCallback_(object? sender, Bip39TotalDurationCallbackArgs args)
        {
            this.job!.tracker.Update(args);
        }
        public async Task Restart()
        {
            if (!this.IsRunning) { throw new Exception("Cannot restart because this is not running."); }
            // NOTE: the job will become null after it is stopped so store it locally
            Bip39RecoveryJob job = this.job!;
            // Stop clears this.job, so the job was captured above before stopping.
            await this.Stop();
            this.Start(job);
        }
        /// <summary>
        /// A running job will be stopped. The duration callback is unsubscribed.
        /// </summary>
        public async Task Stop()
        {
            if (!this.IsRunning) { throw new Exception("No job is running."); }
            await this.job!.Stop();
            // Run may still be storing its results; only a completed task can be disposed.
            await Task.WhenAny(this.task!);
            // Guards against the job being cleared during the await.
            if (this.job is null) { return; }
            // unsubscribe
            this.job.Settings.TotalDurationCallback -= this.TotalDurationCallback_;
            // destroy task object
            this.task?.Dispose(); this.task = null;
            // destroy job
            this.job = null;
        }
        /// <summary>
        /// Throws if a job is already running, so the user should check if it is running beforehand.
        /// </summary>
        public void Start(Bip39RecoveryJob job)
        {
            if (this.IsRunning) { throw new Exception("An existing recovery job is already running."); }
            if (this.Threads is null) { throw new Exception($"{nameof(Threads)} must be set before running."); }
            if (this.Threads == 0) { throw new Exception($"Cannot run with {nameof(Threads)} set to 0."); }
            // Passing the same job instance again is rejected even when it is not running; Restart
            // works only because Stop clears the field first.
            if (object.ReferenceEquals(this.job, job)) { throw new Exception("This job is already set."); }
            // drop existing event
            if (this.job is not null) { this.job.Settings.TotalDurationCallback -= this.TotalDurationCallback_; }
            this.job = job;
            this.job.Settings.Threads = this.Threads;
            // callback will set the job action before running
            this.job.Settings.TotalDurationCallback += this.TotalDurationCallback_;
            // destroy task object
            this.task?.Dispose(); this.task = null;
            // The program is built again, the way it was created (standard when absent), so that
            // its status callbacks reach this manager's tracker, also for a job loaded from a save;
            // the builder needs Language and AccountIndexConfidence to be non-null.
            this.job.Settings.Program = Bip39BruteForceRecoveryProgram.FromProgramCreationType(this.job.Settings.Program?.ProgramCreation ?? Bip39BruteForceRecoveryProgram.ProgramCreationType.standard, this.job.Settings.CorruptMnemonic, this.job.Settings.Language!.Value, this.StatusCallback_, this.job.Settings.AccountIndex, this.job.Settings.AccountIndexConfidence!.Value);
            // Reset then Begin.
            this.job.tracker.Reset(job);
            this.task = Task.Run(this.job.Run);
        }
    }
}
