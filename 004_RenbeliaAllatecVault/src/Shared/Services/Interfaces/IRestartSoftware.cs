/*
 * Lets shared code restart the app, optionally with arguments, or close it.
 */
namespace Renbelia.Allatec.Vault.Shared.Services.Interfaces
{
    public interface IRestartSoftware
    {
        bool SupportsRestart { get; }

        void Restart();
        void Restart(string[] args);

        void Close();
    }
}
