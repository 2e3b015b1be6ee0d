using System;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
    /// <summary>
    /// CoreInput represents a DSP-oriented audio input.
    /// </summary>
    public abstract class CoreInput : CoreIO
    {
        #region Member Variables

        private EventHandler _onOutputSlotChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        protected CoreInput(int uId) : base(uId) { }

        #endregion

        #region Methods

        /// <summary>
        /// Handler for connection configuration changes.
        /// </summary>
        protected override void HandleConnectionConfigurationChanged()
        {
            // The base handler runs first, so subscribers that read OutputSlot see the new
            // connection state rather than the old one.
            base.HandleConnectionConfigurationChanged();
            OnOutputSlotChanged();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the output slot number has changed, i.e. when a
        /// different core input is connected, and conversely when any core
        /// input is dissonnected, in which case the default output slot is
        /// exposed, which may or may not be a valid dsp input.
        /// </summary>
        public event EventHandler OutputSlotChanged {
            // The handler is added by a lock-free compare-and-swap loop, which retries until no
            // other thread has replaced the delegate between the read and the swap.
            add
            {
                EventHandler prev = _onOutputSlotChanged;
                EventHandler current;
                do
                {
                    current = prev;
                    EventHandler next = (EventHandler)Delegate.Combine(current, value);
                    // Delegates are immutable, so Combine builds a new list; CompareExchange
                    // publishes it only if the field still holds the list it was built from.
                    prev = System.Threading.Interlocked.CompareExchange(ref _onOutputSlotChanged, next, current);
                } while (prev != current);
            }
            // Removal uses the same retry loop as add; removing a handler that was never added
            // leaves the list unchanged and the loop ends on the first pass.
            remove
            {
                EventHandler prev = _onOutputSlotChanged;
                EventHandler current;
                do
                {
                    current = prev;
                    EventHandler next = (EventHandler)Delegate.Remove(current, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref _onOutputSlotChanged, next, current);
                } while (prev != current);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the OutputSlotChanged event.
        /// </summary>
        protected virtual void OnOutputSlotChanged()
        {
            // The delegate is copied to a local first, so a concurrent unsubscribe cannot turn it
            // null between the check and the call.
            var handler = _onOutputSlotChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        #region Object Overrides

        public override string ToString()
        {
            string returnValue = String.Format("CoreInput [UID: {0}] ", UId);
            // OutputSlot and the slot index are shown only while connected; a disconnected input
            // prints a fixed marker instead.
            return returnValue + (IsConnected
                                      ? String.Format("[conn idx: {0}] [out slot {1}]",
                                                      ConnectedSlotIndex, OutputSlot)
                                      : "[DISCONNECTED]");
        }

        #endregion

        #region Abstract Properties

        /// <summary>
        /// Gets the slot number of the source of this output.
        /// </summary>
        public abstract int OutputSlot { get; }

        /// <summary>
        /// Gets the default slot that this output will expose when not
        /// attached to a specified DspSource instance.
        /// </summary>
        public abstract int DefaultOutputSlot { get; }

        #endregion
    }
}
