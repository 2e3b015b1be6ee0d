/*
 * Tracks whether a piece of hardware is fitted and raises IsFittedChanged only when that state
 * really changes. Subclasses hook the change through HandleIsFittedChanged and must call the base
 * to keep the event raised. Disposal detaches subscribers once and marks the object disposed.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// A hareware object which is either fitted or not
    /// </summary>
    public abstract class HardwareObject : IDisposable
    {
        /// <summary>
        /// Is the object fitted
        /// </summary>
        public bool IsFitted
        {
            get { return m_IsFitted; }
            set
            {
                lock (m_LockObject)
                {
                    if (m_IsFitted == value) return;
                    m_IsFitted = value;
                }
                // The handler runs after the lock is released, so subscribers are never called
                // while it is held; two concurrent setters may therefore notify in either order.
                HandleIsFittedChanged();
            }
        }

        protected virtual void HandleIsFittedChanged()
        {
            OnIsFittedChanged();
        }
        
        public event EventHandler IsFittedChanged;

        private void OnIsFittedChanged()
        {
            IsFittedChanged?.Invoke(this, EventArgs.Empty);
        }
        
        #region Disposal
       
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (!Disposed && disposing)
                {
                    IsFittedChanged = null;
                }
            }
            finally
            {
                // Set in finally so the object counts as disposed even if clearing subscribers
                // throws, and also when called with false.
                Disposed = true;
            }
        }
        
        protected bool Disposed { get; private set; }
        #endregion
        #region Private Fields
        
        private bool m_IsFitted;
        private readonly object m_LockObject = new object();
        #endregion
    }
}
