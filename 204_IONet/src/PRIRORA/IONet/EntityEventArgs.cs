using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Tells that the name of the item <see cref="Id"/> changed.
    /// </summary>
    public class NameChangedEventArgs<T> : NameChangedEventArgs
    {
        public NameChangedEventArgs(T id, string oldName, string newName)
            : base(oldName, newName)
        {
            Id = id;
        }

        public T Id { get; }
    }

    /// <summary>
    /// Tells of something that happened to the item <see cref="Id"/>.
    /// </summary>
    public class IdEventArgs<T> : EventArgs
    {
        public IdEventArgs(T id)
        {
            Id = id;
        }

        public T Id { get; }
    }

    /// <summary>
    /// Tells that the item <see cref="Id"/> now belongs to <see cref="Layers"/>.
    /// </summary>
    public class LayersEventArgs<T> : EventArgs
    {
        public LayersEventArgs(T id, Layers layers)
        {
            Id = id;
            Layers = layers;
        }

        public T Id { get; }
        public Layers Layers { get; }
    }
}
