using System.Text;

namespace Renbelia;

public static class StringExtensions
{
  /// <summary>
  /// Collects the first character of each word. Only the space character separates words, so "ab
  /// cd" gives "ac", while tabs and newlines do not split.
  /// </summary>
  public static string GetFirstLetters(this string s)
  {
    StringBuilder sb = new StringBuilder();

    bool is_first = true;
    foreach (char c in s)
    {
      if (c == ' ')
      {
        is_first = true;
      }
      else if (is_first)
      {
        sb.Append(c);
        is_first = false;
      }
    }

    return sb.ToString();
  }
  /// <summary>
  /// Changes only the first character and leaves the rest in its case. Empty input comes back
  /// unchanged.
  /// </summary>
  public static string UppercaseFirstLetter(this string s)
  {
    if (s.Length == 0)
      return s;
    else if (s.Length == 1)
      return s.ToUpper();
    else
      return char.ToUpper(s[0]) + s[1..];
  }

  /// <summary>
  /// Splits the given input into chunks of the given length
  /// The returned chunks will always be of the given length *except*
  /// in the case that length doesn't divide evenly into the length of the input,
  /// in which case the last chunk will be slightly shorter.
  /// This method uses deferred execution, meaning it returns instantly, and the results are calculated
  /// as they're iterated over - saving on memory, time, etc.
  /// </summary>
  /// <param name="input">A string to split into chunks</param>
  /// <param name="length">The length of each chunk in the split result</param>
  /// <returns>An IEnumerable of chunks of the size length, that can be iterated over</returns>
  public static IEnumerable<string> SplitOnLength(this string input, int length)
  {
    int index = 0;
    while (index < input.Length)
    {
      // When the remainder equals length exactly, the else branch yields the same full-length
      // chunk.
      if (index + length < input.Length)
      {
        yield return input.Substring(index, length);
      }
      else
      {
        yield return input.Substring(index, input.Length - index);
      }

      index += length;
    }
  }
}
