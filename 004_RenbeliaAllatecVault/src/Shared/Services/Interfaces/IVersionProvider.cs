/*
 * Exposes a version string through an awaitable property that may yield null.
 */
namespace Renbelia.Allatec.Vault.Shared.Services.Interfaces
{
    public interface IVersionProvider
    {
        Task<string?> Version { get; }
    }
}
