/*
 * Holds three values of independent types, fixed at construction, and gives them value semantics.
 * Two tokens are equal when each pair of fields matches under the default equality comparer for
 * its type. The hash code combines the three field hashes in a fixed order. ToString prints all
 * three fields by name, leaving a null field blank.
 */
using System;

namespace ConsoleRouting
{
    /// <summary>
    ///     Defines a simple, generic, data structure that links together three arbitrary objects.
    /// </summary>
    internal sealed class CommandToken<T0, T1, T2>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 dspDestValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 nValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T2 nameLabellerValue;

        [System.Diagnostics.DebuggerHidden]
        public CommandToken(T0 dspDest, T1 n, T2 nameLabeller)
        {
            this.dspDestValue = dspDest;
            this.nValue = n;
            this.nameLabellerValue = nameLabeller;
        }

        public T0 dspDest
        {
            get { return dspDestValue; }
        }

        public T1 n
        {
            get { return nValue; }
        }

        public T2 nameLabeller
        {
            get { return nameLabellerValue; }
        }
        
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var e = value as CommandToken<T0, T1, T2>;
            // The as-cast yields null for a null argument or for a token with other type
            // arguments, so both cases return false. Fields are then compared in declaration
            // order, stopping at the first mismatch.
            return e != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(dspDestValue, e.dspDestValue) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(nValue, e.nValue) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(nameLabellerValue, e.nameLabellerValue);
        }
        
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Starts from a fixed seed, then for each field in order multiplies by a constant and
            // adds that field's hash, so swapping field values changes the result. The seed
            // product is wrapped explicitly with unchecked. The later multiply-adds wrap only if
            // the build leaves overflow checking off.
            return ((unchecked(-589250807 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(dspDestValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(nValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(nameLabellerValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Each field is boxed to object so one null test works for reference and value type
            // arguments alike. A null field becomes a null format argument, which string.Format
            // renders as empty text, e.g. "{ dspDest = , n = 3, nameLabeller = x }".
            object first = this.dspDestValue;
            object second = this.nValue;
            object third = this.nameLabellerValue;
            return string.Format(null, "{{ dspDest = {0}, n = {1}, nameLabeller = {2} }}",
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null,
                third != null ? third.ToString() : null);
        }
    }
}
