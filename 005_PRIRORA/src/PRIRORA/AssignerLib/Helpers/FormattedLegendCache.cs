/*
 * Formats a fixed set of legend templates with caller parameters and remembers each result, so
 * repeated requests reuse the same array. Only the first parameter and the optional second
 * parameter form the cache key. Calls that differ only in later parameters therefore get the array
 * formatted for the first such call.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AssignerLib.Helpers
{
  public class FormattedLegendCache
  {
    #region Inner class

    private class CacheKey
    {
      private readonly object m_first;
      private readonly object m_second;

      public CacheKey(object first, object second)
      {
        m_first = first;
        m_second = second;
      }

      public override bool Equals(object obj)
      {
        if (ReferenceEquals(this, obj))
        {
          return true;
        }

        CacheKey cacheKey = obj as CacheKey;
        if (cacheKey == null)
        {
          return false;
        }

        return IsEqual(cacheKey);
      }

      private bool IsEqual(CacheKey other)
      {
        // Uses static object.Equals, so two null parts count as equal and non-null parts compare
        // with their own Equals; boxed 3 equals another boxed 3.
        return Equals(m_first, other.m_first) && Equals(m_second, other.m_second);
      }

      public override int GetHashCode()
      {
        unchecked
        {
          // Multiplies the first hash by 397 and XORs it with the second; a null part contributes
          // 0, and unchecked lets the multiplication wrap on overflow.
          return ((m_first != null ? m_first.GetHashCode() : 0) * 397) ^ (m_second != null ? m_second.GetHashCode() : 0);
        }
      }
    }

    #endregion

    #region Fields

    private readonly string[] m_templateFormatStrings;
    private readonly Dictionary<CacheKey, string[]> m_cache = new Dictionary<CacheKey, string[]>();

    #endregion

    #region Constructor

    public FormattedLegendCache(string[] templateFormatStrings)
    {
      m_templateFormatStrings = templateFormatStrings;
    }

    #endregion

    #region Methods

    public string[] GetLegends(params object[] formatParameters)
    {
      // Needs at least one parameter; an empty call fails at index 0.
      CacheKey cacheKey = new CacheKey(formatParameters[0], formatParameters.Length > 1 ? formatParameters[1] : null);

      string[] result;
      if (!m_cache.TryGetValue(cacheKey, out result))
      {
        // Formats with the culture current at the first call. Later callers with an equal key
        // receive this same array instance.
        result = m_templateFormatStrings.Select(format => string.Format(System.Globalization.CultureInfo.CurrentCulture, format, formatParameters)).ToArray();
        m_cache.Add(cacheKey, result);
      }

      return result;
    }

    #endregion
  }

}
