/*
 * Describes what a QR export carries: either the vault items themselves, or a host URL with a
 * random transfer id. DataContract marks the three stored members. IsTransfer and IsContained
 * follow from which of them is set.
 */
using Renbelia.Allatec.Vault.Data.State.Vault;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Shared.Utility;

[DataContract]
public class QrExportTop
{
    [DataMember]
    public List<VaultItemDescription> Items { get; init; }
    [DataMember]
    public string HostUrl { get; init; }
    [DataMember]
    public byte[] TransferId { get; init; }

    public bool IsTransfer => HostUrl != null;
    public bool IsContained => Items != null;

    public QrExportTop() { }

    public QrExportTop(List<VaultItemDescription> items)
    {
        Items = items;
    }

    public QrExportTop(string hostUrl)
    {
        HostUrl = hostUrl;
        // Each transfer export draws 32 fresh bytes from the cryptographic random generator.
        TransferId = new byte[32];
        RandomNumberGenerator.Fill(TransferId);
    }

    /// <summary>
    /// Only an export that carries items converts; a transfer export throws.
    /// </summary>
    public ImportSummary ToContainedImport()
    {
        if (IsContained)
        {
            return new ImportSummary(Items);
        }
        throw new Exception("Can't get an import summary from a non-contained export.");
    }
}
