/*
 * Holds an immutable pair of values, component and formatLabel, with value semantics. Equality
 * requires the same closed generic type and equal components under their default comparers. The
 * hash combines both components the same way, so equal instances hash alike.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ConsoleIO
{
    internal sealed class MethodLoader<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 _component;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 _formatLabel;

        [DebuggerHidden]
        public MethodLoader(T0 component, T1 formatLabel)
        {
            _component = component;
            _formatLabel = formatLabel;
        }

        public T0 component => _component;

        public T1 formatLabel => _formatLabel;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            return
                value is MethodLoader<T0, T1> that
                && EqualityComparer<T0>.Default.Equals(_component, that._component)
                && EqualityComparer<T1>.Default.Equals(_formatLabel, that._formatLabel);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Each step multiplies the running value and adds the next component's hash, so order
            // matters.
            int retVal = -1311562358;
            retVal = retVal * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(_component);
            retVal = retVal * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_formatLabel);
            return retVal;
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces produce literal braces, giving "{ component = x, formatLabel = y }".
            return $"{{ component = {component}, formatLabel = {formatLabel} }}";
        }
    }
}
