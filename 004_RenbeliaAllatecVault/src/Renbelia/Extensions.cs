/*
 * Small helpers: hex text from bytes, the position of a value in a sequence, a byte count as
 * readable text with a binary unit, and a bounded stream copy that the async wrapper runs on the
 * thread pool.
 */
namespace Renbelia;

internal static class Extensions
{
  public static string BytesToHex(this byte[] bytes) => Convert.ToHexString(bytes);

  /// <summary>
  /// Walks the sequence once with the default equality comparer and returns the zero-based position
  /// of the first match, or -1 when nothing matches or the sequence is empty.
  /// </summary>
  public static int IndexOf<T>(this IEnumerable<T> source, T value)
  {
    int num = 0;
    EqualityComparer<T> @default = EqualityComparer<T>.Default;
    foreach (T y in source)
    {
      if (@default.Equals(y, value))
        return num;
      ++num;
    }
    return -1;
  }

  public static string GetBytesReadable(this long i)
  {
    long absolute_i = i < 0 ? -i : i;
    string suffix;
    double readable;
    // Units are powers of 1024. Each branch shifts ten bits less than its unit, and the final
    // division by 1024 supplies the rest with fractional digits kept. For example, 1536 takes the
    // KB branch and becomes "1.5 KB".
    if (absolute_i >= 0x1000000000000000) // Exabyte
    {
      suffix = "EB";
      readable = (i >> 50);
    }
    else if (absolute_i >= 0x4000000000000) // Petabyte
    {
      suffix = "PB";
      readable = (i >> 40);
    }
    else if (absolute_i >= 0x10000000000) // Terabyte
    {
      suffix = "TB";
      readable = (i >> 30);
    }
    else if (absolute_i >= 0x40000000) // Gigabyte
    {
      suffix = "GB";
      readable = (i >> 20);
    }
    else if (absolute_i >= 0x100000) // Megabyte
    {
      suffix = "MB";
      readable = (i >> 10);
    }
    else if (absolute_i >= 0x400) // Kilobyte
    {
      suffix = "KB";
      readable = i;
    }
    else
    {
      return i.ToString("0 B"); // Byte
    }
    readable = (readable / 1024);

    return readable.ToString("0.### ") + suffix;
  }
  public static async Task CopyPartial(this Stream input, Stream output, long count)
  {
    await Task.Run(() =>
    {
      _CopyPartial(input, output, count);
    });
  }
  /// <summary>
  /// Copies at most bytes, reading up to 32 KiB at a time, and stops early when input returns 0; a
  /// count of zero or below copies nothing.
  /// </summary>
  static void _CopyPartial(Stream input, Stream output, long bytes)
  {
    byte[] buffer = new byte[32768];
    int num = bytes < buffer.Length ? (int)bytes : buffer.Length;
    int count;
    while (bytes > 0L && num > 0 && (count = input.Read(buffer, 0, num)) > 0)
    {
      output.Write(buffer, 0, count);
      bytes -= count;
      num = bytes < buffer.Length ? (int)bytes : buffer.Length;
    }
  }
}
