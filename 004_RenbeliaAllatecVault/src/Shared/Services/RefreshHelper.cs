/*
 * Broadcasts a parameterless refresh signal; with no subscribers the call does nothing, and
 * handlers run synchronously.
 */
namespace Renbelia.Allatec.Vault.Shared.Services;

public class RefreshHelper
{
    public event Action RefreshRequested;

    public void CallRequestRefresh() => RefreshRequested?.Invoke();
}
