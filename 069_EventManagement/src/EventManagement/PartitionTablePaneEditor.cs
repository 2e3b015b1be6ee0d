/*
 * Holds an immutable pair of values, orig and dupe, with value-based equality, hashing and text
 * form. Two instances whose parts compare equal are equal, so a pair can serve as a dictionary or
 * set key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace EventManagement
{
    internal sealed class PartitionTablePaneEditor<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 origValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 dupeValue;
        [DebuggerHidden]
        public PartitionTablePaneEditor(T0 orig, T1 dupe)
        {
            this.origValue = orig;
            this.dupeValue = dupe;
        }
        public T0 orig
        {
            get
            {
                return origValue;
            }
        }
        public T1 dupe
        {
            get
            {
                return dupeValue;
            }
        }
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            PartitionTablePaneEditor<T0, T1> other = value as PartitionTablePaneEditor<T0, T1>;
            // A null argument, or one of a different closed generic type, fails the as-cast and
            // yields false. Each part is compared with its type's default comparer, so two null
            // parts count as equal.
            return other != null && EqualityComparer<T0>.Default.Equals(origValue, other.origValue) && EqualityComparer<T1>.Default.Equals(dupeValue, other.dupeValue);
        }
        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Folds both part hashes into a fixed seed with a fixed multiplier. unchecked lets
            // that product wrap instead of throwing on overflow; the outer multiplications follow
            // the project's default arithmetic context.
            return (unchecked(1816018471 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(origValue)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(dupeValue));
        }
        [DebuggerHidden]
        public override string ToString()
        {
            string format = "{{ orig = {0}, dupe = {1} }}";
            object[] args = new object[2];
            T0 origItem = origValue;
            // A null part is passed to string.Format as null and shows as empty text, e.g. orig 5
            // and dupe null give "{ orig = 5, dupe =  }"; the doubled braces in the format become
            // literal braces.
            args[0] = origItem != null ? origItem.ToString() : null;
            T1 dupeItem = dupeValue;
            args[1] = dupeItem != null ? dupeItem.ToString() : null;
            return string.Format(null, format, args);
        }
    }
}
