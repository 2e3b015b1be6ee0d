/*
 * Holds an immutable pair exposed as id and wordStream, with equality, hashing and text based on
 * both values; TypeCodecRegistry uses it to pair a ParameterId with its codec.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

#pragma warning disable PRIRORA1006

namespace PRIRORA.WelveZo.Implementation {
    internal sealed class FunctionPaneEditor<T0, T1> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 valuesDisposed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 currentPath;

        [DebuggerHidden]
        public FunctionPaneEditor(T0 valuesDisposed, T1 currentPath) {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = currentPath;
        }

        public T0 id { get { return valuesDisposed; } }

        public T1 wordStream { get { return currentPath; } }

        /// <summary>
        /// True only for another instance of the same T0 and T1 whose two values are equal under
        /// the default comparers.
        /// </summary>
        [DebuggerHidden]
        public override bool Equals(object value) {
            var other = value as FunctionPaneEditor<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(valuesDisposed, other.valuesDisposed) &&
                   EqualityComparer<T1>.Default.Equals(currentPath, other.currentPath);
        }

        /// <summary>
        /// Mixes the two value hashes with a fixed seed and multiplier; unchecked lets the products
        /// wrap, and null values hash as 0.
        /// </summary>
        [DebuggerHidden]
        public override int GetHashCode() {
            return unchecked((((-2020876253 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(valuesDisposed)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(currentPath));
        }

        /// <summary>
        /// A null value prints as empty text, for example { id = 7, wordStream =  }.
        /// </summary>
        [DebuggerHidden]
        public override string ToString() {
            return string.Format(null, "{{ id = {0}, wordStream = {1} }}", new object[] { valuesDisposed?.ToString(), currentPath?.ToString() });
        }
    }
}
