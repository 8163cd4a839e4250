/*
 * Splits a payload into numbered chunks sized for QR codes and joins them again. CreateExport cuts
 * the string into pieces of max_length minus HEADWAY. It serializes each piece as a QrExport
 * carrying its index and the total count. GetPart parses one such string back, and CombineExports
 * reassembles the chunks by index.
 */
using BetterLists;
using System.Text;

namespace Renbelia.Allatec.Vault.Shared.Utility;

public class QrExport
{
    /// <summary>
    /// Characters held back for the serialized wrapper around each piece; max_length must exceed
    /// it.
    /// </summary>
    private const int HEADWAY = 200;


    public int Index { get; set; }
    public int Length { get; set; }
    public string Part { get; set; }


    public static List<string> CreateExport(string payload, int max_length = 1000)
    {
        if (max_length <= HEADWAY)
        {
            throw new Exception("Given max length is too small.");
        }

        var parts = new List<string>();
        // Example: the default max_length of 1000 gives a split length of 800.
        var payload_parts = payload.SplitOnLength(max_length - HEADWAY).ToList();

        for (int i = 0; i < payload_parts.Count; i++)
        {
            var qr_export = new QrExport { Index = i, Length = payload_parts.Count, Part = payload_parts[i] };
            parts.Add(Serializer.SerializeObject(qr_export));
        }

        return parts;
    }

    public static string CombineExports(IEnumerable<QrExport> parts)
    {
        // Sorting by Index lets parts be passed in any order, such as the order they were scanned.
        var ordered_parts = parts.OrderBy(x => x.Index).ToList();
        var sb = new StringBuilder();

        foreach (var part in ordered_parts)
        {
            sb.Append(part.Part);
        }

        return sb.ToString();
    }

    public static string CombineExports(IEnumerable<string> parts)
    {
        // Joins already-extracted chunk strings in the order given, with no sorting.
        return string.Join("", parts);
    }

    public static QrExport GetPart(string payload)
    {
        return Serializer.DeserializeObject<QrExport>(payload);
    }
}
