using Bip39Fast.RecoveryJobs;

namespace Bip39Fast.RecoveryCore
{
    /// <summary>
    /// Runs a program's steps over the entered words. A varied word takes every word of the list,
    /// closest to what was entered first; a fixed unknown word takes its closest match. A varied
    /// last word only takes one word for each value of its entropy bits (the checksum bits are
    /// patched on the result); a fixed last word lets through only candidates whose checksum
    /// holds. Candidates are handed out in one order to every thread, so the first start_at of
    /// them are the ones already processed by an earlier run.
    /// </summary>
    public class Bip39BruteForceRecovery
    {
        private volatile bool killed;
        public bool IsKilled => this.killed;
        public void Kill() { this.killed = true; }

        public Bip39RecoveryResultArgs CheckRangeMultithread(string[] words, IReadOnlyList<Bip39BruteForceRecoveryProgram.Step> program, Func<int[], uint?, bool> is_match, int threads, ulong start_at)
        {
            var language = program[0].Language;
            var ordered = words.Select(w => OrderByCloseness(w, language)).ToArray();
            using var candidates = this.Enumerate(words, ordered, program).GetEnumerator();
            var sync = new object();
            Bip39RecoveryResultArgs result = null;
            ulong skipped = 0;

            void Work()
            {
                while (true)
                {
                    (int[] Mnemonic, uint Index) candidate;
                    lock (sync)
                    {
                        do
                        {
                            if (this.killed || result is not null || !candidates.MoveNext()) { return; }
                        }
                        while (skipped++ < start_at);
                        candidate = candidates.Current;
                    }
                    if (is_match(candidate.Mnemonic, candidate.Index))
                    {
                        lock (sync) { result ??= new Bip39RecoveryResultArgs(candidate.Mnemonic, candidate.Index); }
                    }
                }
            }

            var workers = Enumerable.Range(0, Math.Max(1, threads)).Select(_ => new Thread(Work)).ToList();
            workers.ForEach(x => x.Start());
            workers.ForEach(x => x.Join());
            return result;
        }

        private IEnumerable<(int[] Mnemonic, uint Index)> Enumerate(string[] words, int[][] ordered, IReadOnlyList<Bip39BruteForceRecoveryProgram.Step> program)
        {
            int n = words.Length;
            int last = n - 1;
            int checksum_bits = n * 11 / 33;
            // the last word's candidates with distinct entropy bits, closest first
            var last_variants = ordered[last].GroupBy(x => x >> checksum_bits).Select(x => x.First()).ToArray();
            bool last_known = Words.Contains(words[last], program[0].Language);
            foreach (var step in program)
            {
                step.StatusCallback?.Invoke(this, step.Starting);
                foreach (var block in step.Blocks)
                {
                    // an unknown last word is never taken as its closest match: its checksum bits
                    // can't be trusted
                    bool check_checksum = last_known && !block.Contains(last);
                    var choices = Enumerable.Range(0, n).Select(i => i == last && !check_checksum ? last_variants : !block.Contains(i) ? new[] { ordered[i][0] } : ordered[i]).ToArray();
                    var position = new int[n];
                    while (true)
                    {
                        var mnemonic = Enumerable.Range(0, n).Select(i => choices[i][position[i]]).ToArray();
                        if (!check_checksum || Bip39.IsChecksumValid(mnemonic))
                        {
                            foreach (var index in step.Indices) { yield return ((int[])mnemonic.Clone(), index); }
                        }
                        // odometer over the varied positions
                        int p = 0;
                        while (p < n && ++position[p] == choices[p].Length) { position[p] = 0; p++; }
                        if (p == n) { break; }
                    }
                }
                step.StatusCallback?.Invoke(this, step.Completing);
            }
        }

        /// <summary>
        /// Word list indices by edit distance to the entered word; the entered word itself first
        /// when it is in the list.
        /// </summary>
        private static int[] OrderByCloseness(string word, Bip39Language language)
        {
            var list = Words.GetWords(language);
            word = (word ?? "").Trim().ToLowerInvariant();
            return Enumerable.Range(0, list.Count).OrderBy(i => EditDistance(word, list[i])).ThenBy(i => i).ToArray();
        }

        private static int EditDistance(string a, string b)
        {
            var row = Enumerable.Range(0, b.Length + 1).ToArray();
            for (int i = 1; i <= a.Length; i++)
            {
                int diagonal = row[0];
                row[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int above = row[j];
                    row[j] = Math.Min(Math.Min(row[j] + 1, row[j - 1] + 1), diagonal + (a[i - 1] == b[j - 1] ? 0 : 1));
                    diagonal = above;
                }
            }
            return row[b.Length];
        }
    }
}
