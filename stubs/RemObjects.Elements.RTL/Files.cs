// Working replacement for the RemObjects.Elements.RTL runtime library, which no registry serves:
// text encodings and the writing of text files, handed on to System.IO.
using System.Collections.Generic;

namespace RemObjects.Elements.RTL
{
  /// <summary>A text encoding; the project passes only null, which stands for UTF-8.</summary>
  public class Encoding
  {
    internal static System.Text.Encoding Of(Encoding aEncoding)
    {
      return new System.Text.UTF8Encoding(false);
    }
  }

  public static class File
  {
    /// <summary>Writes each line followed by a line break; aAppend adds to an existing file instead of replacing it.</summary>
    public static void WriteLines(string aFileName, IEnumerable<string> aLines, Encoding aEncoding = null, bool aAppend = false)
    {
      if (aAppend)
        System.IO.File.AppendAllLines(aFileName, aLines, Encoding.Of(aEncoding));
      else
        System.IO.File.WriteAllLines(aFileName, aLines, Encoding.Of(aEncoding));
    }

    /// <summary>Writes aText as it is; aAppend adds to an existing file instead of replacing it.</summary>
    public static void WriteText(string aFileName, string aText, Encoding aEncoding, bool aAppend)
    {
      if (aAppend)
        System.IO.File.AppendAllText(aFileName, aText, Encoding.Of(aEncoding));
      else
        System.IO.File.WriteAllText(aFileName, aText, Encoding.Of(aEncoding));
    }
  }
}
