/*
 * Carries the options a VanityGenerator run reads: the target type, CPU or GPU method, worker
 * count and the callback that gets each found result. VanityProgress pairs a worker id with its
 * count of processed candidates.
 */
using Bip39Fast.RecoveryCore;

namespace Renbelia.Allatec.Vault.Data.State.Vanity
{
    public class VanityGenSettings
    {
        public VaultItemType Target { get; set; }
        public ComputeMethod Method { get; set; }
        public Action<Shared.Data.State.Vanity.NewVaultItemArgs> SuccessCallback { get; set; }
        public Action<VanityProgress>? StatusCallback;
        public int Threads { get; set; }
        public int CallbackInterval { get; set; } = 5000;

        public enum ComputeMethod
        {
            cpu, gpu
        }
    }

    public class VanityProgress
    {
        public int ThreadId { get; set; }
        public ulong ProcessedCount { get; set; }
    }
}
