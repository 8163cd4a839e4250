/*
 * Keeps a concurrent, serializable collection of BIP39 recovery jobs, each wrapped in an entry on
 * which completion and results are recorded. Entries are found by a linear scan that compares jobs
 * or results with ==. SubmitNew rejects a job that is already present, while SetAsCompleted,
 * SetResults and DeleteJob throw when the job is null or absent. Adding and deleting take the same
 * lock because DeleteJob replaces the whole bag with a filtered copy.
 */
using Bip39Fast.RecoveryJobs;
using System.Collections.Concurrent;
using System.Runtime.Serialization;

namespace Renbelia.Allatec.Vault.Shared.Data.State.Bip39Recovery
{
    [DataContract]
    public class Bip39RecoveryJobs
    {
        /// <summary>
        /// Although the property is private, DataMember makes the data-contract serializer store
        /// and restore it. It needs a setter because DeleteJob assigns a new bag.
        /// </summary>
        [DataMember]
        private ConcurrentBag<Bip39RecoveryJobEntry> entries { get; set; } = new();
        private readonly object entries_lock = new();

        public Bip39RecoveryJobEntry GetEntry(Bip39RecoveryJob job)
        {
            // Returns null when no entry holds the job.
            return entries.Where(r => r.Job == job).FirstOrDefault();
        }

        public Bip39RecoveryJobEntry GetEntry(Bip39RecoveryResultArgs result)
        {
            return entries.Where(r => r.Results == result).FirstOrDefault();
        }

        public Bip39RecoveryJobEntry SubmitNew(Bip39RecoveryJob job)
        {
            // Duplicates are detected with the same == comparison that GetEntry uses.
            if (GetEntry(job) != null)
            {
                throw new ArgumentException("Job already exists in this collection.", nameof(job));
            }

            var result = new Bip39RecoveryJobEntry(job);
            // Taken with DeleteJob's lock, so the entry is not added to a bag being replaced.
            lock (entries_lock) { entries.Add(result); }
            return result;
        }

        public void SetAsCompleted(Bip39RecoveryJob job)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            var result = GetEntry(job);

            if (result == null)
            {
                throw new ArgumentException("Given job does not exist in this collection.");
            }

            result.SetAsCompleted();
        }

        public void SetResults(Bip39RecoveryJob job, Bip39RecoveryResultArgs results)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            var result = GetEntry(job);

            if (result == null)
            {
                throw new ArgumentException("Given job does not exist in this collection.");
            }

            result.SetResult(results);
        }

        public void DeleteJob(Bip39RecoveryJob job)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            // Check if entry exists
            if (GetEntry(job) == null)
            {
                throw new ArgumentException("Given job does not exist in this collection.");
            }

            lock (entries_lock)
            {
                // ConcurrentBag cannot remove a chosen item, so a new bag is built from every
                // entry except the one holding this job.
                entries = new(entries.Where(x => x.Job != job));
            }
        }

        public IEnumerable<Bip39RecoveryJobEntry> ViewJobs()
        {
            // Returns the bag itself, not a copy. After a DeleteJob, a sequence obtained earlier
            // still refers to the replaced bag.
            return entries.AsEnumerable();
        }
    }
}
