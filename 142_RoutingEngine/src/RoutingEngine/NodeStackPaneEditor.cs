/*
 * Immutable pair of a destLeg value of type T0 and a sourceLegs value of type T1. Equality, hash
 * code and text are all built from both values, so two pairs holding equal values act as the same
 * key in a dictionary or set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.IONet;

namespace RoutingEngine
{
    internal sealed class NodeStackPaneEditor<T0, T1> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 valuesDisposed;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 currentPath;

        [DebuggerHidden]
        public NodeStackPaneEditor(T0 valuesDisposed, T1 currentPath)
        {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = currentPath;
        }

        public T0 destLeg
        {
            get
            {
                return this.valuesDisposed;
            }
        }

        public T1 sourceLegs
        {
            get
            {
                return this.currentPath;
            }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null or any other type gives false, including this class with other type arguments.
            // Components use the default comparer, so two null components match.
            var cd = value as NodeStackPaneEditor<T0, T1>;
            return cd != null
                && EqualityComparer<T0>.Default.Equals(this.valuesDisposed, cd.valuesDisposed)
                && EqualityComparer<T1>.Default.Equals(this.currentPath, cd.currentPath);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(-88786782 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.valuesDisposed)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.currentPath);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print as single ones and a null component prints as empty text, so a
            // pair of "a" and null shows as { destLeg = a, sourceLegs =  }.
            return string.Format(null, "{{ destLeg = {0}, sourceLegs = {1} }}", new object[] { this.valuesDisposed == null ? null : this.valuesDisposed.ToString() , this.currentPath == null ? null : this.currentPath.ToString() });
        }
    }
}
