/*
 * Declares an empty class that has no members or behavior.
 */
namespace Renbelia.Allatec.Vault.Electron.Interfaces.Windows
{
    public class SaveAsDialog
    {
    }
}
