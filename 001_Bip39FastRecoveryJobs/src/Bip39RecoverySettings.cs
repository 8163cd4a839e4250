/*
 * Holds the inputs for one recovery job plus the callbacks the job uses while running. The
 * DataMember members let a job be saved and reloaded. The search program itself is not saved, only
 * its creation type. After loading, the program is rebuilt from that type, the corrupt mnemonic,
 * the language and the account index settings. The three callbacks have no DataMember, so they
 * have to be set again on a loaded job.
 */
using Bip39Fast.RecoveryCore;
using System.Runtime.Serialization;

#nullable enable

namespace Bip39Fast.RecoveryJobs
{
    /// <summary>
    /// Assembles everything Bip39Fast needs to run as well
    /// as a few other useful components for running recovery
    /// jobs. <seealso cref="Bip39RecoveryJob"/>
    /// </summary>
    [DataContract]
    public sealed class Bip39RecoverySettings
    {
        public Bip39RecoverySettings() { }
        public Bip39RecoverySettings(VaultItemType target, ComputeModeType mode, Bip39RecoveryWord[] corrupted_mnemonic, Bip39Language language, string expected_output, Bip39BruteForceRecoveryProgram? program, int callback_interval, uint? account_index, Bip39RecoveryWord.ConfidenceLevel? index_confidence)
        {
            this.ExpectedOutput = expected_output;
            this.CallbackInterval = callback_interval;
            this.CorruptMnemonic = corrupted_mnemonic;
            this.Target = target;
            this.ComputeMode = mode;
            this.Program = program;
            this.AccountIndex = account_index;
            this.AccountIndexConfidence = index_confidence;
            // we should store w/ every key the tracking and processing information *or* if we do not want to track
            if (this.AccountIndex is null) 
            { 
                // A null account index becomes 0 with confidence empty, so this constructor always
                // leaves both the index and its confidence set.
                this.AccountIndex = 0; 
                this.AccountIndexConfidence = Bip39RecoveryWord.ConfidenceLevel.empty; 
            }
            this.Language = language;
        }
		[DataMember]
        public VaultItemType? Target { get; set; }
        [DataMember]
        public Bip39RecoveryWord[]? CorruptMnemonic { get; set; }
        [DataMember]
        public Bip39Language? Language { get; set; }
        [DataMember]
        public uint? AccountIndex { get; set; }
        [DataMember]
        public Bip39RecoveryWord.ConfidenceLevel? AccountIndexConfidence;
        [DataMember]
        public ComputeModeType ComputeMode { get; set; }
        [DataMember]
        public int CallbackInterval { get; set; }
        [DataMember]
        public string ExpectedOutput { get; set; }
        /// <summary>
        /// Saved in place of the program, which has no DataMember. The Program setter keeps it
        /// equal to the program's creation type.
        /// </summary>
        [DataMember]
        private Bip39BruteForceRecoveryProgram.ProgramCreationType? program_creation { get; set; }
        private Bip39BruteForceRecoveryProgram? program_backing;
        [DataMember]
        public int? Threads { get; set; }
        public Bip39BruteForceRecoveryProgram? Program
        {
            get { return this.program_backing; }
            set
            {
                this.program_backing = value;
                // Setting Program to null clears the creation type too, so nothing is rebuilt on
                // load.
                this.program_creation = value?.ProgramCreation;
            }
        }
        public EventHandler<Bip39TotalDurationCallbackArgs>? TotalDurationCallback { get; set; }
        public Action<Bip39RecoveryResultArgs>? StoreResults { get; set; }
        public Action? FlagAsComplete { get; set; }
        [OnDeserialized]
        private void InitializeProgram(StreamingContext c)
        {
            // With no saved creation type the program stays null. Otherwise Language and
            // AccountIndexConfidence must be non-null, or their .Value reads throw.
            if (this.program_creation is not Bip39BruteForceRecoveryProgram.ProgramCreationType creation) { return; }
            // The rebuilt program gets no status callback; Manager.Start builds it again with its
            // own.
            this.Program = Bip39BruteForceRecoveryProgram.FromProgramCreationType(creation, this.CorruptMnemonic, this.Language!.Value, null, this.AccountIndex, this.AccountIndexConfidence!.Value);
        }
    }
}
