using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// A list that several threads may change and read at once. Enumerating it walks a copy
    /// taken when the enumeration starts, so the list may change meanwhile.
    /// </summary>
    public class SynchronizedList<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { lock (items) { return items.Count; } }
        }

        public void Add(T item)
        {
            lock (items) { items.Add(item); }
        }

        public void AddRange(IEnumerable<T> newItems)
        {
            var added = newItems.ToArray();
            lock (items) { items.AddRange(added); }
        }

        public bool Remove(T item)
        {
            lock (items) { return items.Remove(item); }
        }

        public void Clear()
        {
            lock (items) { items.Clear(); }
        }

        /// <summary>
        /// Replaces what the list holds with <paramref name="newItems"/>, in one step.
        /// </summary>
        public void SetContents(IEnumerable<T> newItems)
        {
            var contents = newItems.ToArray();
            lock (items)
            {
                items.Clear();
                items.AddRange(contents);
            }
        }

        public void ForEach(Action<T> action)
        {
            foreach (var item in this) { action(item); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] copy;
            lock (items) { copy = items.ToArray(); }
            return ((IEnumerable<T>)copy).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
