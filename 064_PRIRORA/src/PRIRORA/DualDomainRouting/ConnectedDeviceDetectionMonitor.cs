namespace PRIRORA.DualDomainRouting
{
    using System;

    using PRIRORA.NetworkTypes.IODevice;

    /// <summary>
    /// Encapsulates a monitor for the identification of devices connected to dual domain equipped devices.
    /// </summary>
    public abstract class ConnectedDeviceDetectionMonitor
    {
        /// <summary>
        /// The handlers of the <see cref="ConnectedDeviceChanged"/> event
        /// </summary>
        private EventHandler<ConnectedDeviceEventArgs> _connectedDeviceChanged;

        /// <summary>
        /// Occurs when a device is detected as being connected to or disconnected from a dual domain equipped devices.
        /// </summary>
        public event EventHandler<ConnectedDeviceEventArgs> ConnectedDeviceChanged
        {
            add
            {
                // Lock-free subscribe: the compare-exchange loop retries when another thread
                // changed the handler list since it was read, so no subscription is lost.
                var wrapper = this._connectedDeviceChanged;
                EventHandler<ConnectedDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var combined = (EventHandler<ConnectedDeviceEventArgs>)Delegate.Combine(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._connectedDeviceChanged, combined, callBack);
                }
                while (wrapper != callBack);
            }
            remove
            {
                var wrapper = this._connectedDeviceChanged;
                EventHandler<ConnectedDeviceEventArgs> callBack;
                do
                {
                    callBack = wrapper;
                    var reduced = (EventHandler<ConnectedDeviceEventArgs>)Delegate.Remove(callBack, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this._connectedDeviceChanged, reduced, callBack);
                }
                while (wrapper != callBack);
            }
        }

        /// <summary>
        /// Handles raising the <see cref="ConnectedDeviceChanged"/> event
        /// </summary>
        /// <param name="connectedDeviceEventArgs">The <see cref="ConnectedDeviceEventArgs" /> instance containing the event data.</param>
        protected void OnConnectedDeviceChanged(ConnectedDeviceEventArgs connectedDeviceEventArgs)
        {
            // Null arguments are dropped without raising the event, so handlers never receive null
            // event data.
            if (connectedDeviceEventArgs == null)
                return;
            // The null-conditional call reads the field once, so an unsubscribe on another thread
            // cannot cause a null reference between check and call.
            this._connectedDeviceChanged?.Invoke(this, connectedDeviceEventArgs);
        }
    }
}
