/*
 * Holds an immutable pair of values with value semantics. Two instances are equal only when both
 * are BitmapToken with the same type arguments and both components match under the default
 * equality comparers of their types. The hash mixes both components with those same comparers, so
 * equal tokens always hash alike. ToString shows both values.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ConsoleIO
{
    internal sealed class BitmapToken<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 _destString;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 _parameterControlProvider;

        [DebuggerHidden]
        public BitmapToken(T0 destString, T1 parameterControlProvider)
        {
            _destString = destString;
            _parameterControlProvider = parameterControlProvider;
        }

        public T0 DestString => _destString;

        public T1 ParameterControlProvider => _parameterControlProvider;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // The type pattern rejects null and any other type, including a BitmapToken built with
            // different type arguments.
            return
                value is BitmapToken<T0, T1> that
                && EqualityComparer<T0>.Default.Equals(_destString, that._destString)
                && EqualityComparer<T1>.Default.Equals(_parameterControlProvider, that._parameterControlProvider);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // The seed is multiplied and a component hash is added, once per field in declaration
            // order, so swapping the two values usually changes the hash.
            int retVal = -746894062;
            retVal = retVal * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(_destString);
            retVal = retVal * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_parameterControlProvider);
            return retVal;
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return $"{{ DestString = {DestString}, ParameterControlProvider = {ParameterControlProvider} }}";
        }
    }
}
