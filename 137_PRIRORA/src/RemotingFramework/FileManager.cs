using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace RemotingFramework
{
    /// <summary>
    /// Base service description that does not provide service or contract types.
    /// </summary>
    internal abstract class UnsupportedServiceDescription : PRIRORA.RemotingFramework.IDescribesService
    {
        protected UnsupportedServiceDescription()
        {
        }

        /// <summary>
        /// Not supported by this description.
        /// </summary>
        public Type ServiceType
        {
            get
            {
                // Every read throws, so callers must not ask this type for it.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Not supported by this description.
        /// </summary>
        public Type ServiceContractType
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// Disposable collection of operation contexts.
    /// </summary>
    internal sealed class OperationContextCollection : IEnumerable<OperationContext>, IDisposable
    {
        /// <summary>
        /// Stays null until the first Add, which is why every member checks for null.
        /// </summary>
        private List<OperationContext> _contexts;

        public OperationContextCollection()
        {
        }

        /// <summary>
        /// Adds an operation context to the collection.
        /// </summary>
        public void Add(OperationContext context)
        {
            if (_contexts == null)
            {
                _contexts = new List<OperationContext> { context };
                return;
            }
            // Null entries and duplicates are accepted.
            _contexts.Add(context);
        }

        /// <summary>
        /// Removes an operation context from the collection.
        /// </summary>
        public void Remove(OperationContext context)
        {
            if (_contexts != null)
            {
                // Only the first equal entry is removed, so a context added twice stays listed
                // once. An absent context is ignored.
                _contexts.Remove(context);
            }
        }

        /// <summary>
        /// Removes all operation contexts from the collection.
        /// </summary>
        public void Clear()
        {
            if (_contexts != null)
            {
                _contexts.Clear();
            }
        }

        public IEnumerator<OperationContext> GetEnumerator()
        {
            if (_contexts == null)
            {
                return Enumerable.Empty<OperationContext>().GetEnumerator();
            }
            // The live list is returned, so adding or removing while enumerating makes the List
            // enumerator throw InvalidOperationException.
            return _contexts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && _contexts != null)
            {
                // Only empties the list. The contexts themselves are not disposed, and the
                // collection still accepts Add afterwards.
                _contexts.Clear();
            }
        }
    }
}
