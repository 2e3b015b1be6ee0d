using System.Collections.Generic;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
  /// <summary>
  /// </summary>
  public static class RoutingHelpers
  {
    /// <summary>
    /// </summary>
    /// <param name="input"></param>
    /// <param name="characters"></param>
    /// <returns></returns>
    public static string ShortenDisplayString(this string input, int characters)
    {
      // Shortens a label longer than the limit to the first characters minus four, an ellipsis,
      // then the tail from the last space. Example with 30 and a 40-character "Input Channel ...
      // 12": 26 characters, "…", then " 12".
      PriroraAssert.Assert(input != null);
      if(input.Length > characters)
      {
        int lastSpace = input.LastIndexOf(' ');
        // When the tail after the last space is long, the result can still exceed the limit; a
        // limit under 4 throws from Substring.
        return input.Substring(0, characters - 4) + "…" + (lastSpace >= 0 ? input.Substring(lastSpace) : string.Empty);
      }
      return input;
    }

    /// <summary>
    /// </summary>
    /// <param name="item"></param>
    /// <param name="collection"></param>
    /// <returns></returns>
    public static string EnsureUniqueWithinCollection(string item, ICollection<string> collection)
    {
      PriroraAssert.Assert(item != null);
      PriroraAssert.Assert(collection != null);
      int extension = 0;
      // Starts from the plain item, so it is returned unchanged when its shortened form is not yet
      // taken.
      string extended = string.Copy(item);
      // Uniqueness is checked on the shortened form, because two long names can differ only beyond
      // the cut and still look the same on screen.
      while(collection.Contains(extended.ShortenDisplayString(30)))
      {
        // Suffixes are built from the original item each time, giving "name(1)", "name(2)" rather
        // than "name(1)(2)".
        extended = new StringBuilder(item).Append("(").Append(++extension).Append(")").ToString();
        // A long label without a space gets a space before the suffix, so the suffix stays visible
        // after shortening.
        if(extended.Length > 30 && item.IndexOf(' ') < 0)
        {
          extended = new StringBuilder(item).Append(" (").Append(extension).Append(")").ToString();
        }
      }
      return extended;
    }

    /// <summary>
    /// </summary>
    /// <param name="label"></param>
    public static string RemoveTrailingSpaces(string label)
    {
      PriroraAssert.Assert(label != null);
      // Only spaces are removed; tabs and other whitespace stay.
      if(label.EndsWith(" "))
      {
        label = label.TrimEnd(' ');
      }
      return label;
    }
  }
}
