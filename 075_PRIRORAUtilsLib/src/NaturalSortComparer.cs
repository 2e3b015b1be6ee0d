// NaturalSortComparer.cs
using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    /// <summary>Orders strings with runs of digits compared as numbers ("ch2" before "ch10").</summary>
    public class NaturalSortComparer : IComparer<string>
    {
        public static readonly NaturalSortComparer Ascending = new NaturalSortComparer(true, false);
        public static readonly NaturalSortComparer AscendingCaseSensitive = new NaturalSortComparer(true, true);
        public static readonly NaturalSortComparer Descending = new NaturalSortComparer(false, false);
        public static readonly NaturalSortComparer DescendingCaseSensitive = new NaturalSortComparer(false, true);

        private readonly bool m_ascending;
        private readonly bool m_caseSensitive;

        public NaturalSortComparer(bool ascending, bool caseSensitive)
        {
            m_ascending = ascending;
            m_caseSensitive = caseSensitive;
        }

        public int Compare(string x, string y)
        {
            var result = CompareNatural(x ?? "", y ?? "");
            return m_ascending ? result : -result;
        }

        private int CompareNatural(string x, string y)
        {
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    var a = x.Substring(si, i - si).TrimStart('0');
                    var b = y.Substring(sj, j - sj).TrimStart('0');
                    if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
                    var c = string.CompareOrdinal(a, b);
                    if (c != 0) return c;
                }
                else
                {
                    var c = m_caseSensitive
                        ? x[i].CompareTo(y[j])
                        : char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (c != 0) return c;
                    i++; j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
