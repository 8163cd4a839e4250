using Bip39Fast.RecoveryJobs;
using System.Numerics;
using static Bip39Fast.RecoveryJobs.Bip39RecoveryStatusCallbackArgs;

namespace Bip39Fast.RecoveryCore
{
    /// <summary>
    /// The ordered search of a recovery. Words that are empty or not in the word list are
    /// unknown; the others are taken as entered unless a step varies them, and the unknown ones
    /// as their closest match. Steps, in order: the unknown words by next closest fuzzy match,
    /// every single known word substituted, the words the user marked unsure swept at growing
    /// depth, then the unknown words again at the other account indices (only when the index is
    /// not sure). Each step reports a starting and a completing status.
    /// </summary>
    public class Bip39BruteForceRecoveryProgram
    {
        public enum ProgramCreationType
        {
            standard
        }
        /// <summary>
        /// Account indices searched when the index is not sure.
        /// </summary>
        public const uint INDEX_COUNT = 100;

        public class Step
        {
            /// <summary>
            /// Each block is a set of word positions that all vary together; the step searches
            /// the blocks one after the other.
            /// </summary>
            public IReadOnlyList<int[]> Blocks { get; }
            public IReadOnlyList<uint> Indices { get; }
            public Bip39RecoveryStatusCallbackArgs Starting { get; }
            public Bip39RecoveryStatusCallbackArgs Completing { get; }
            internal EventHandler<Bip39RecoveryStatusCallbackArgs> StatusCallback { get; }
            internal Bip39Language Language { get; }
            internal Step(CurrentMethodType method, int depth, IReadOnlyList<int[]> blocks, IReadOnlyList<uint> indices, int word_count, bool last_known, Bip39Language language, EventHandler<Bip39RecoveryStatusCallbackArgs> status_callback)
            {
                this.Language = language;
                this.Blocks = blocks;
                this.Indices = indices;
                this.StatusCallback = status_callback;
                // checks are counted once the checksum may hold: a varied or unknown last word gives
                // only its entropy bits, a fixed known one lets one candidate in 2^checksum_bits through
                int checksum_bits = word_count * 11 / 33;
                BigInteger estimate = 0;
                foreach (var block in blocks)
                {
                    bool check_checksum = last_known && !block.Contains(word_count - 1);
                    BigInteger count = indices.Count * (check_checksum ? 1 : 1 << (11 - checksum_bits));
                    foreach (var position in block.Where(x => x != word_count - 1)) { count *= 2048; }
                    estimate += check_checksum ? BigInteger.Max(1, count >> checksum_bits) : count;
                }
                BigInteger? first_index = method == CurrentMethodType.index ? indices[0] : null;
                BigInteger? last_index = method == CurrentMethodType.index ? indices[^1] : null;
                BigInteger? index_count = method == CurrentMethodType.index ? indices.Count : null;
                this.Starting = new Bip39RecoveryStatusCallbackArgs(method, StatusType.starting, depth, estimate, first_index, last_index, index_count);
                this.Completing = new Bip39RecoveryStatusCallbackArgs(method, StatusType.completing, depth, estimate, first_index, last_index, index_count);
            }
        }

        private readonly List<Step> steps = new List<Step>();
        public ProgramCreationType ProgramCreation { get; private set; }
        public IEnumerable<Bip39RecoveryStatusCallbackArgs> ExpectedCallbacks => this.steps.SelectMany(x => new[] { x.Starting, x.Completing });
        public IReadOnlyList<Step> View() => this.steps.AsReadOnly();

        public static Bip39BruteForceRecoveryProgram CreateStandardProgram(Bip39RecoveryWord[] corrupt_mnemonic, Bip39Language language, uint? account_index, Bip39RecoveryWord.ConfidenceLevel index_confidence, EventHandler<Bip39RecoveryStatusCallbackArgs> status_callback)
        {
            var program = new Bip39BruteForceRecoveryProgram { ProgramCreation = ProgramCreationType.standard };
            int n = corrupt_mnemonic.Length;
            var unknown = Enumerable.Range(0, n).Where(i => corrupt_mnemonic[i].Confidence == Bip39RecoveryWord.ConfidenceLevel.empty || !Words.Contains(corrupt_mnemonic[i].Word, language)).ToArray();
            var unsure = Enumerable.Range(0, n).Where(i => corrupt_mnemonic[i].Confidence == Bip39RecoveryWord.ConfidenceLevel.Unknown && !unknown.Contains(i)).ToArray();
            var known = Enumerable.Range(0, n).Where(i => !unknown.Contains(i)).ToArray();
            var index = new[] { account_index ?? 0 };
            bool last_known = !unknown.Contains(n - 1);

            program.steps.Add(new Step(CurrentMethodType.next_closest_fuzzy_match, 1, new[] { unknown }, index, n, last_known, language, status_callback));
            program.steps.Add(new Step(CurrentMethodType.single_word_substitution, 1, known.Select(x => new[] { x }).ToList(), index, n, last_known, language, status_callback));
            for (int depth = 1; depth <= unsure.Length; depth++)
            {
                program.steps.Add(new Step(CurrentMethodType.user_defined_unsure_words_sweep, depth, Combinations(unsure, depth).ToList(), index, n, last_known, language, status_callback));
            }
            if (index_confidence != Bip39RecoveryWord.ConfidenceLevel.sure)
            {
                var indices = Enumerable.Range(0, (int)INDEX_COUNT).Select(x => (uint)x).Where(x => x != index[0]).ToList();
                program.steps.Add(new Step(CurrentMethodType.index, 1, new[] { unknown }, indices, n, last_known, language, status_callback));
            }
            return program;
        }

        public static Bip39BruteForceRecoveryProgram FromProgramCreationType(ProgramCreationType creation, Bip39RecoveryWord[] corrupt_mnemonic, Bip39Language language, EventHandler<Bip39RecoveryStatusCallbackArgs> status_callback, uint? account_index, Bip39RecoveryWord.ConfidenceLevel index_confidence)
        {
            switch (creation)
            {
                case ProgramCreationType.standard: return CreateStandardProgram(corrupt_mnemonic, language, account_index, index_confidence, status_callback);
                default: throw new NotSupportedException();
            }
        }

        private static IEnumerable<int[]> Combinations(int[] items, int depth)
        {
            if (depth == 0) { yield return Array.Empty<int>(); yield break; }
            for (int i = 0; i <= items.Length - depth; i++)
            {
                foreach (var rest in Combinations(items[(i + 1)..], depth - 1)) { yield return rest.Prepend(items[i]).ToArray(); }
            }
        }
    }
}
