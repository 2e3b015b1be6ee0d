/*
 * An immutable pair of two values, one of each type parameter. Equality, hash code and text form
 * are all built from both values.
 */
using System;

namespace AssignerGroups
{
    internal sealed class PathProvider<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _containedControlGroup;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _containedFunctionGroup;

        [System.Diagnostics.DebuggerHidden]
        public PathProvider(T0 containedControlGroup, T1 containedFunctionGroup)
        {
            _containedControlGroup = containedControlGroup;
            _containedFunctionGroup = containedFunctionGroup;
        }

        public T0 containedControlGroup => _containedControlGroup;

        public T1 containedFunctionGroup => _containedFunctionGroup;


        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // The `as` cast yields null for null or for any other type, so those compare unequal.
            // Each field is compared with its type's default comparer, so two null fields count as
            // equal.
            PathProvider<T0, T1> other = obj as PathProvider<T0, T1>;
            return other != null
                && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_containedControlGroup, other._containedControlGroup)
                && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_containedFunctionGroup, other._containedFunctionGroup);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // A fixed seed is combined with each field's hash by multiply-and-add, so swapping the
            // two values generally changes the hash. A null field contributes 0 through the
            // default comparer.
            return (unchecked(-784656359 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_containedControlGroup)) * -1521134295
                + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_containedFunctionGroup);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print as literal braces, giving for example "{ containedControlGroup
            // = A, containedFunctionGroup = B }". A null provider formats with the current
            // culture.
            return string.Format(null, "{{ containedControlGroup = {0}, containedFunctionGroup = {1} }}", _containedControlGroup, _containedFunctionGroup);
        }
    }
}
