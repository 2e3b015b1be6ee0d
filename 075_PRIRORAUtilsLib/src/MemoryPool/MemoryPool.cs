using System.Collections.Generic;

namespace PRIRORA.UtilsLib.MemoryPool
{
    /// <summary>
    ///     An object that a <see cref="MemoryPool{T}"/> hands out and takes back for reuse.
    /// </summary>
    public interface IMemoryPoolable
    {
        /// <summary>Puts the object back to its unused state; the pool calls it when the object is returned.</summary>
        void Reset();

        /// <summary>Done with the object: an object that knows its pool returns itself here.</summary>
        void Free();
    }

    /// <summary>
    ///     Keeps returned objects and hands them out again, so that they are not reallocated per use.
    /// </summary>
    public class MemoryPool<T> where T : class, IMemoryPoolable, new()
    {
        private readonly Stack<T> m_available = new Stack<T>();
        private readonly object m_lock;

        /// <param name="threadSafe">True when objects are taken and returned on more than one thread.</param>
        public MemoryPool(bool threadSafe)
        {
            m_lock = threadSafe ? new object() : null;
        }

        /// <summary>A returned object if one is kept, else a new one.</summary>
        public T Get()
        {
            if (m_lock == null)
                return Take();
            lock (m_lock)
                return Take();
        }

        /// <summary>Resets the object and keeps it for the next <see cref="Get"/>.</summary>
        public void Free(T item)
        {
            item.Reset();
            if (m_lock == null)
            {
                m_available.Push(item);
                return;
            }
            lock (m_lock)
                m_available.Push(item);
        }

        private T Take() => m_available.Count > 0 ? m_available.Pop() : new T();
    }
}
