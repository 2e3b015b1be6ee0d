/*
 * Immutable pair whose first value, of type T0, is exposed as transparentIdentifier and whose
 * second, of type T1, is exposed as destAddress. Equals, GetHashCode and ToString all use both
 * values.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;

namespace RoutingEngine
{
    internal sealed class RouteWithBothAddresses<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 valuesDisposed;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 currentPath;

        [DebuggerHidden]
        public RouteWithBothAddresses(T0 valuesDisposed, T1 currentPath)
        {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = currentPath;
        }

        public T0 transparentIdentifier
        {
            get
            {
                return this.valuesDisposed;
            }
        }

        public T1 destAddress
        {
            get
            {
                return this.currentPath;
            }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Components are compared with the default EqualityComparer, so a T0 or T1 that
            // overrides Equals is compared by value and null matches null.
            var am = value as RouteWithBothAddresses<T0, T1>;
            return am != null
                && EqualityComparer<T0>.Default.Equals(this.valuesDisposed, am.valuesDisposed)
                && EqualityComparer<T1>.Default.Equals(this.currentPath, am.currentPath);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Each component hash is mixed in turn with the same fixed multiplier, so pairs that
            // are Equal always hash alike.
            return (unchecked(-678130487 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.valuesDisposed)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.currentPath);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // The text labels the first value differently from its property name, and a null value
            // prints as empty text. A pair of "x" and null gives { <>h__TransparentIdentifier0 =
            // x, destAddress =  }.
            return string.Format(null, "{{ <>h__TransparentIdentifier0 = {0}, destAddress = {1} }}", new object[] { this.valuesDisposed == null ? null : this.valuesDisposed.ToString() , this.currentPath == null ? null : this.currentPath.ToString() });
        }
    }
}
