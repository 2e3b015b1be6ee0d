using System;
using PRIRORA.IONet;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Represents a network entity that could potentially have some <see cref="IO"/>-s.
    /// </summary>
    public abstract class Card : HardwareObject
    {
        /// <summary>
        /// Guards only the active flag; the name and the global index are read and written without
        /// this lock.
        /// </summary>
        private readonly object m_sync = new object();
        private bool m_isActive;
        private int m_globalIndex;

        private string m_name = string.Empty;

        /// <summary>
        /// Gets the card trace source.
        /// </summary>
        /// <value>
        /// The trace source used to record events that occur in associated with this card.
        /// </value>
        public abstract SeverityTraceSource Trace { get; }

        /// <summary>
        /// Gets the index (in the global collection) for this card.
        /// </summary>
        public int GlobalIndex { get { return m_globalIndex; } set { m_globalIndex = value; } }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public virtual string Name
        {
            get { return m_name; }
            set
            {
                PriroraAssert.Assert(value != null, "value != null");

                // Assigning an equal name raises no event, so NameChanged always reports a real
                // change.
                if (m_name != value)
                {
                    var oldName = m_name;
                    // The field is updated before the handler runs, so handlers reading Name see
                    // the new value, and oldName holds the previous one.
                    m_name = value;
                    HandleNameChanged(oldName);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Card"/> is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsActive
        {
            get { return m_isActive; }
            set
            {
                // The compare and the set share the lock, so two threads setting the same value
                // raise at most one change.
                lock (m_sync)
                {
                    if (m_isActive == value)
                    {
                        return;
                    }
                    m_isActive = value;
                }
                // Raised outside the lock so handlers can read or set IsActive without
                // deadlocking; the value they see may already have changed again.
                HandleIsActiveChanged();
            }
        }

        /// <summary>
        /// Occurs when <see cref="Name"/> has changed.
        /// </summary>
        public event EventHandler<NameChangedEventArgs> NameChanged;

        /// <summary>
        /// Occurs when <see cref="IsActive"/> has changed.
        /// </summary>
        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Called when the <see cref="Name"/> has changed.
        /// </summary>
        /// <param name="oldName">The old name.</param>
        protected virtual void HandleNameChanged(string oldName)
        {
            // Subclasses that override this must call the base method or NameChanged is never
            // raised.
            OnNameChanged(new NameChangedEventArgs(oldName, Name));
        }

        /// <summary>
        /// Raises the <see cref="NameChanged" /> event.
        /// </summary>
        /// <param name="args">The arguments.</param>
        protected void OnNameChanged(NameChangedEventArgs args)
        {
            NameChanged?.Invoke(this, args);
        }


        /// <summary>
        /// Called when <see cref="IsActive"/> changes.
        /// </summary>
        protected virtual void HandleIsActiveChanged()
        {
            // Subclasses that override this must call the base method or IsActiveChanged is never
            // raised.
            OnIsActiveChanged();
        }

        /// <summary>
        /// Raises the <see cref="IsActiveChanged" /> event.
        /// </summary>
        protected void OnIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns string representation of the object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, a card named "A" at index 3 that is active prints as "A [GID:
            // 3][active]".
            return string.Format("{0} [GID: {1}][{2}]"
                                    , Name, GlobalIndex, IsActive ? "active" : "inactive");
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only NameChanged is cleared here; IsActiveChanged handlers stay attached after
                // disposal.
                if (disposing)
                {
                    // Free other state (managed objects).
                    NameChanged = null;
                }
            }
            finally
            {
                // Call Dispose on your base class.
                base.Dispose(disposing);
            }
        }
    }
}
