/*
 * Holds one value of type T behind the non-generic TreeNodeSerializer interface. Callers can read
 * the value back typed, ask for its runtime type, or get its text.
 */
using System;
using System.Globalization;

namespace TalbeVik
{
    internal class ImageResolver<T> : TreeNodeSerializer
    {
        private readonly T _subscriptions;

        public ImageResolver(T subscriptions)
        {
            _subscriptions = subscriptions;
        }

        public VALUE_TYPE GetValue<VALUE_TYPE>()
        {
            // Matches only when VALUE_TYPE is exactly T. An ImageResolver<string> asked for
            // GetValue<object>() throws.
            if (this is ImageResolver<VALUE_TYPE> resolver)
            {
                return resolver._subscriptions;
            }

            throw new InvalidCastException(string.Format(
                CultureInfo.InvariantCulture,
                "Cannot cast from type {0} to {1}",
                typeof(T),
                typeof(VALUE_TYPE)));
        }

        public Type GetValueType()
        {
            // Reports the stored object's runtime type, which can be a subclass of T.
            return _subscriptions.GetType();
        }

        public string GetValueAsString()
        {
            return _subscriptions.ToString();
        }
    }
}
