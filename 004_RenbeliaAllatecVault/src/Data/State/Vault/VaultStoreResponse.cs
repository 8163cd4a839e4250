/*
 * Reports the outcome of a store; Success is true only for saved_as_new and overwrote.
 */
namespace Renbelia.Allatec.Vault.Data.State.Vault
{
    public class VaultStoreResponse
    {
        public bool Success { get { return Response == ResponseType.saved_as_new || Response == ResponseType.overwrote; } }
        public ResponseType Response { get; init; }

        public enum ResponseType
        {
            saved_as_new,
            overwrote,
            item_already_exists,
            missing_description
        }
    }
}
