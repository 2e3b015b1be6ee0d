/*
 * Holds an immutable deviceName and deviceId pair with equality, hashing and text based on both
 * values, built the same way as FunctionPaneEditor but with its own hash seed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

#pragma warning disable PRIRORA1006

namespace PRIRORA.WelveZo.Implementation {
    internal sealed class SelectionListPaneEditor<T0, T1> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 valuesDisposed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 currentPath;

        [DebuggerHidden]
        public SelectionListPaneEditor(T0 valuesDisposed, T1 currentPath) {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = currentPath;
        }

        public T0 deviceName { get { return valuesDisposed; } }

        public T1 deviceId { get { return currentPath; } }

        /// <summary>
        /// Requires an instance of exactly the same generic instantiation; null or any other type
        /// compares unequal.
        /// </summary>
        [DebuggerHidden]
        public override bool Equals(object value) {
            var other = value as SelectionListPaneEditor<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(valuesDisposed, other.valuesDisposed) &&
                   EqualityComparer<T1>.Default.Equals(currentPath, other.currentPath);
        }

        /// <summary>
        /// Unchecked arithmetic lets the seeded multiply-and-add wrap on overflow, and a null name
        /// or id hashes as 0.
        /// </summary>
        [DebuggerHidden]
        public override int GetHashCode() {
            return unchecked((((-129746364 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(valuesDisposed)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(currentPath));
        }

        /// <summary>
        /// A null value prints as empty text, for example { deviceName = , deviceId = 3 }.
        /// </summary>
        [DebuggerHidden]
        public override string ToString() {
            return string.Format(null, "{{ deviceName = {0}, deviceId = {1} }}", new object[] { valuesDisposed?.ToString(), currentPath?.ToString() });
        }
    }
}
