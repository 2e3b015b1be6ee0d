using System;

namespace PRIRORA.IONet.Tagging
{
    /// <summary>
    /// Tells that the item <see cref="Id"/> now carries <see cref="Tags"/>.
    /// </summary>
    public class TagsEventArgs<T> : EventArgs
    {
        public TagsEventArgs(T id, ITag[] tags)
        {
            Id = id;
            Tags = tags;
        }

        public T Id { get; }
        public ITag[] Tags { get; }
    }
}
