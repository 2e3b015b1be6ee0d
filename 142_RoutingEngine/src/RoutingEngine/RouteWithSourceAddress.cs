/*
 * Immutable pair of a route of type T0 and a sourceAddress of type T1. It is compared, hashed and
 * printed by both values, so equal pairs behave as one key in hashed collections.
 */
using System.Collections.Generic;

namespace RoutingEngine
{
    internal sealed class RouteWithSourceAddress<T0, T1> {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 valuesDisposed;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 currentPath;

        [System.Diagnostics.DebuggerHidden]
        public RouteWithSourceAddress(T0 valuesDisposed, T1 currentPath)
        {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = currentPath;
        }

        /// <summary>
        /// Returns the value passed first to the constructor; there is no setter and the field is
        /// readonly.
        /// </summary>
        public T0 route
        {
            get
            {
                return this.valuesDisposed;
            }
        }

        public T1 sourceAddress
        {
            get
            {
                return this.currentPath;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Only another pair with exactly the same type arguments can be equal; null or any
            // other object gives false.
            var dc = value as RouteWithSourceAddress<T0, T1>;
            return dc != null
                && EqualityComparer<T0>.Default.Equals(this.valuesDisposed, dc.valuesDisposed)
                && EqualityComparer<T1>.Default.Equals(this.currentPath, dc.currentPath);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(-1770956012 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.valuesDisposed)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.currentPath);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // A route whose ToString returns "R1" paired with a null address prints as { route =
            // R1, sourceAddress =  }, since string.Format writes null arguments as empty text.
            return string.Format(null, "{{ route = {0}, sourceAddress = {1} }}", new object[] { this.valuesDisposed == null ? null : this.valuesDisposed.ToString() , this.currentPath == null ? null : this.currentPath.ToString() });
        }
    }
}
