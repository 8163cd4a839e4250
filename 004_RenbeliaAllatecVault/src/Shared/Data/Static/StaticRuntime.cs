/*
 * Holds process-wide runtime state: a logging switch that starts off, and the beta lockout, which
 * only this class can replace.
 */
using Renbelia.Allatec.Vault.Shared.Data.State.BetaTimeout;

namespace Renbelia.Allatec.Vault.Shared.Data.Static;

public static class StaticRuntime
{
    public static bool IsLoggingEnabled { get; set; } = false;

    public static BetaTimeout BetaLockout { get; private set; } = BetaTimeout.BananoBetaLockout;
}
