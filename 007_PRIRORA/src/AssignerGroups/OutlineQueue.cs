/*
 * Holds a control group and a function group as an immutable pair with value equality: two
 * instances are equal when both parts are equal under their default equality comparers, so a pair
 * can serve as a dictionary key.
 */
using System;

namespace AssignerGroups
{
    internal sealed class OutlineQueue<T0, T1>
    {
        [System.Diagnostics.DebuggerHidden]
        public OutlineQueue(T0 controlGroup, T1 functionGroup)
        {
            this.controlGroup = controlGroup;
            this.functionGroup = functionGroup;
        }

        public T0 containedControlGroup
        {
            get => controlGroup;
        }

        public T1 containedFunctionGroup
        {
            get => functionGroup;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 controlGroup;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 functionGroup;

        /// <summary>
        /// A null or differently typed argument fails the type test and gives false.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value) => value is OutlineQueue<T0, T1> e && (System.Collections.Generic.EqualityComparer<T0>.Default.Equals(controlGroup, e.controlGroup) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(functionGroup, e.functionGroup));

        /// <summary>
        /// Combines both parts' default hash codes in unchecked arithmetic, so overflow wraps
        /// instead of throwing and equal pairs give equal hashes.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode() => unchecked(((-784656359 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(controlGroup)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(functionGroup));

        /// <summary>
        /// Null parts are written as empty text, and doubled braces give literal braces, as in {
        /// containedControlGroup = A, containedFunctionGroup = B }.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString() => string.Format(null, "{{ containedControlGroup = {0}, containedFunctionGroup = {1} }}", new object[]
        {
            (controlGroup == null) ? null : controlGroup.ToString(),
            (functionGroup == null) ? null : functionGroup.ToString()
        });
    }
}
