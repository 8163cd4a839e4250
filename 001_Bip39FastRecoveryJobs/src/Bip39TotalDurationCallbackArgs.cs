namespace Bip39Fast.RecoveryJobs
{
    /// <summary>
    /// Holds how long a recovery run took in total and how many attempts it made.
    /// </summary>
    public class Bip39TotalDurationCallbackArgs : EventArgs
    {
        public TimeSpan TotalDuration { get; }
        public ulong AttemptsMade { get; }
        public Bip39TotalDurationCallbackArgs(TimeSpan total_duration, ulong attempts_made)
        {
            this.TotalDuration = total_duration;
            this.AttemptsMade = attempts_made;
        }
    }
}
