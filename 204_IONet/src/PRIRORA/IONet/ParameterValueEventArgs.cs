using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Carries a parameter's value with a value-updated event (e.g. NameStringInMemory.ValueUpdated
    /// in 102 raises it with the name now in memory).
    /// </summary>
    public class ParameterValueEventArgs<T> : EventArgs
    {
        public ParameterValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
