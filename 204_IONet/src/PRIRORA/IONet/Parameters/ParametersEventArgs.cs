using System;

namespace PRIRORA.IONet.Parameters
{
    /// <summary>Tells that the network parameters of the item <see cref="Id"/> changed.</summary>
    public class ParametersEventArgs<T> : EventArgs
    {
        public ParametersEventArgs(T id)
        {
            Id = id;
        }

        public T Id { get; }
    }
}
