/*
 * In-memory UI state, not a data contract; the nav menu starts collapsed.
 */
namespace Renbelia.Allatec.Vault.Data.State.Ui
{
    public class RuntimeUiSettings
    {
        public bool CollapseNavMenu { get; set; } = true;
    }
}
