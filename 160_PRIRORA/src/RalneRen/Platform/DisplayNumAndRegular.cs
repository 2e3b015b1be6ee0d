/*
 * Holds two values read-only for its whole life and gives them value semantics. The constructor
 * stores them, DisplayNum and Regular return them, and equality, hashing and text form are each
 * built from both fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace RalneRen.Platform
{








    internal sealed class DisplayNumAndRegular<T0, T1>
    {
        /// <summary>
        /// Debugger views hide the backing fields so each value shows once, through its property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 captionSet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 urlInitialized;

        [DebuggerHidden]
        public DisplayNumAndRegular(T0 captionSet, T1 urlInitialized)
        {
            this.captionSet = captionSet;
            this.urlInitialized = urlInitialized;
        }



        public T0 DisplayNum
        {
            get
            {
                return captionSet;
            }
        }

        public T1 Regular
        {
            get
            {
                return urlInitialized;
            }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Equal only to another instance with the same type arguments; each field uses its
            // default comparer, so two nulls count as equal.
            return value is DisplayNumAndRegular<T0, T1> e &&
                EqualityComparer<T0>.Default.Equals(captionSet, e.captionSet) &&
                EqualityComparer<T1>.Default.Equals(urlInitialized, e.urlInitialized);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Starts from a fixed seed and folds in each field's hash with multiplier -1521134295;
            // unchecked lets the constant product wrap instead of failing to compile.
            return (unchecked(-1106714880 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(captionSet)) * -1521134295 +
                EqualityComparer<T1>.Default.GetHashCode(urlInitialized);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // string.Format prints a null argument as empty text, so a null field shows as
            // "DisplayNum = ,"; doubled braces print literal braces.
            return string.Format(null, "{{ DisplayNum = {0}, Regular = {1} }}", new object[] { captionSet != null ? captionSet.ToString() : null, urlInitialized != null ? urlInitialized.ToString() : null });
        }
    }





}
