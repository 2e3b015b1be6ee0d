/*
 * An immutable pair of a network id and a resource with value equality, hashing and a readable
 * string form. Two instances are equal when both parts are equal under the default comparers for
 * their types. The hash combines the same two parts, so equal pairs hash alike.
 */
namespace DanteDotNet
{
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class SymbolManagerPaneEditor<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 networkIdValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 resourceValue;

        [DebuggerHidden]
        public SymbolManagerPaneEditor(T0 networkId, T1 resource)
        {
            networkIdValue = networkId;
            resourceValue = resource;
        }

        public T0 networkId => networkIdValue;

        public T1 resource => resourceValue;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // The as-cast yields null for a null argument or a different type, and Equals then
            // returns false.
            var other = value as SymbolManagerPaneEditor<T0, T1>;
            return other != null
                && EqualityComparer<T0>.Default.Equals(networkIdValue, other.networkIdValue)
                && EqualityComparer<T1>.Default.Equals(resourceValue, other.resourceValue);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            unchecked
            {
                // The unchecked block lets the multiply-add wrap on overflow instead of throwing.
                return ((-788459637 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(networkIdValue)) * -1521134295
                    + EqualityComparer<T1>.Default.GetHashCode(resourceValue);
            }
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // A null part prints as empty text because the null-conditional ToString yields null.
            // The doubled braces become literal braces.
            return string.Format(
                null,
                "{{ networkId = {0}, resource = {1} }}",
                new object[] { networkIdValue?.ToString(), resourceValue?.ToString() });
        }
    }
}
