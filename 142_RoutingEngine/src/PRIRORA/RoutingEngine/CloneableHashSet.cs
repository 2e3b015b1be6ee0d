/*
 * Wraps a HashSet so that cloning the collection also clones its elements. Every ICollection
 * member forwards straight to the inner set, and DeepClone builds a new wrapper from the clones
 * that the UtilsLib DeepClones extension returns for the current elements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine {
    /// <summary>
    /// Simple HashSetT that does a deep clone when cloned.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public class CloneableHashSet<T> : ICollection<T>, IDeepCloneable where T : IDeepCloneable {
        /// <summary>
        /// Created by each constructor and never replaced, so every operation works on this one
        /// set.
        /// </summary>
        private readonly HashSet<T> values;

        public CloneableHashSet() {
            values = new HashSet<T>();
        }

        public CloneableHashSet(IEnumerable<T> items) {
            // Duplicate items in the input, by the element type's equality, are kept once.
            values = new HashSet<T>(items);
            values.TrimExcess();
        }

        public object DeepClone() {
            // The copy is filled through the sequence constructor, so its storage is also trimmed
            // to its size.
            return new CloneableHashSet<T>(values.DeepClones());
        }
        
        public void Add(T item) {
            // Adding an item already present changes nothing and reports nothing.
            values.Add(item);
        }

        public void Clear() {
            values.Clear();
        }

        public bool Contains(T item) {
            return values.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            values.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item) {
            return values.Remove(item);
        }

        public int Count {
            get { return values.Count; }
        }

        bool ICollection<T>.IsReadOnly {
            get { return ((ICollection<T>) values).IsReadOnly; }
        }

        public IEnumerator<T> GetEnumerator() {
            return values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
