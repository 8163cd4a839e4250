/*
 * Collects vault items for an import along with a file count; neither constructor sets FileCount,
 * so it stays 0 unless assigned.
 */
using Renbelia.Allatec.Vault.Data.State.Vault;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public class ImportSummary
{
    public int FileCount ;
    public List<VaultItemDescription> Items = new List<VaultItemDescription>();

    public ImportSummary() { }

    public ImportSummary(IEnumerable<VaultItemDescription> items)
    {
        Items.AddRange(items);
    }
}
