namespace TalbeVik
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A single typed initialisation parameter.
    /// </summary>
    /// <typeparam name="T">Type of the stored value.</typeparam>
    internal class ParameterValue<T> : IParameterValue
    {
        /// <summary>
        /// The stored value
        /// </summary>
        private readonly T value;

        /// <summary>
        /// Create a new parameter holding the given value
        /// </summary>
        /// <param name="value">value to store</param>
        public ParameterValue(T value)
        {
            this.value = value;
        }

        /// <summary>
        /// Get the stored value as the requested type, which must match the stored type exactly.
        /// </summary>
        /// <typeparam name="TResult">Requested type</typeparam>
        /// <returns>the stored value</returns>
        public TResult DeleteImage<TResult>()
        {
            // Casting through object tests whether T and TResult are the same type, with no
            // conversion between them. Example: a stored int asked for as long throws.
            var typed = (object)this as ParameterValue<TResult>;
            if (typed != null)
            {
                return typed.value;
            }

            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Cannot cast from type {0} to {1}", typeof(T), typeof(TResult)));
        }

        /// <summary>
        /// Get the runtime type of the stored value
        /// </summary>
        /// <returns>type of the value</returns>
        public Type ResolveTreeNode()
        {
            T current = value;
            // A null reference value throws here, since GetType is called on the value itself.
            return current.GetType();
        }

        /// <summary>
        /// Get the stored value as a string
        /// </summary>
        /// <returns>string form of the value</returns>
        public string PublishQueue()
        {
            T current = value;
            return current.ToString();
        }
    }
}
