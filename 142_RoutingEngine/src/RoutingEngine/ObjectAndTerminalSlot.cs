/*
 * Immutable pair that couples an objectToAssign of type T0 with a terminalSlotNumber of type T1.
 * Both are fixed at construction and together decide equality, hash code and text, so the pair can
 * serve as a lookup key.
 */
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;

namespace RoutingEngine
{
    internal sealed class ObjectAndTerminalSlot<T0, T1> {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 valuesDisposed;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 currentPath;

        [System.Diagnostics.DebuggerHidden]
        public ObjectAndTerminalSlot(T0 valuesDisposed, T1 currentPath)
        {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = currentPath;
        }

        /// <summary>
        /// Returns the first constructor argument unchanged; the backing field is readonly, so the
        /// value never changes after construction.
        /// </summary>
        public T0 objectToAssign
        {
            get
            {
                return this.valuesDisposed;
            }
        }

        public T1 terminalSlotNumber
        {
            get
            {
                return this.currentPath;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null or an object of a different type makes the as-cast yield null, so the result is
            // false rather than an exception.
            var me = value as ObjectAndTerminalSlot<T0, T1>;
            return me != null
                && EqualityComparer<T0>.Default.Equals(this.valuesDisposed, me.valuesDisposed)
                && EqualityComparer<T1>.Default.Equals(this.currentPath, me.currentPath);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Keeps the Equals contract: pairs with equal components get equal hashes, since each
            // component hash passes through the default comparer and is mixed with the same fixed
            // seed and multiplier.
            return (unchecked(1119516480 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.valuesDisposed)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.currentPath);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, "{{ objectToAssign = {0}, terminalSlotNumber = {1} }}", new object[] { this.valuesDisposed == null ? null : this.valuesDisposed.ToString() , this.currentPath == null ? null : this.currentPath.ToString() });
        }
    }
}
