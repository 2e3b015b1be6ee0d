/*
 * Switches transmit buffering on or off for every PriroraConMonDevice in the device registry,
 * depending on whether any imported requester currently asks for it. The constructor subscribes to
 * each requester's state-change event. The handler casts the sender back to a requester and
 * records its requested state in a shared set under a lock. Devices are only touched when that set
 * goes from empty to non-empty or back. Each device's TxBuffer is then started or stopped with
 * this coordinator passed as the argument.
 */
namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Device.TxBuffering;
    using PRIRORA.UtilsLib.Platform.Composition;

    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class GlobalTxBufferingCoordinator : ServerBootstrapComponent
    {
        /// <summary>
        /// Holds the requesters currently asking for buffering. Its count decides the device state,
        /// and the set also serves as the lock object.
        /// </summary>
        readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> activeRequesters = new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();

        [ImportingConstructor]
        private GlobalTxBufferingCoordinator(
            [ImportMany] IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> requesters)
        {
            foreach (var requester in requesters)
            {
                requester.RequestedStateChanged += OnRequestedStateChanged;
            }
        }

        /// <summary>
        /// Maps the new overall state to a per-device action: true gives StartBuffering and false
        /// gives StopBuffering.
        /// </summary>
        private Action<PriroraConMonDevice> GetBufferingAction(bool anyRequests) =>
            anyRequests ? StartBuffering : StopBuffering;

        private void UpdateRequest(IRequestsGlobalPriroraConMonTxBuffering requester)
        {
            lock (activeRequesters)
            {
                // Captures the count before the change. For example, if the only active requester
                // turns off, the count goes from 1 to 0, so wasRequested is true, isRequested is
                // false, and buffering stops.
                var wasRequested = activeRequesters.Count != 0;
                if (requester.RequestedState)
                {
                    // Adding a requester that is already present, or removing one that is absent,
                    // changes nothing, so the method returns early.
                    if (!activeRequesters.Add(requester))
                        return;
                }
                else if (!activeRequesters.Remove(requester))
                    return;
                var isRequested = activeRequesters.Count != 0;
                // A change that keeps the set non-empty, such as a second requester joining (count
                // 1 to 2), leaves the devices as they are.
                if (wasRequested == isRequested)
                    return;
                var bufferingAction = GetBufferingAction(isRequested);
                // The loop runs while the lock is held, so concurrent state changes cannot
                // interleave start and stop calls across devices.
                foreach (var device in DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>())
                {
                    bufferingAction(device);
                }
            }
        }

        private void OnRequestedStateChanged(object sender, EventArgs e) =>
            UpdateRequest((IRequestsGlobalPriroraConMonTxBuffering)sender);

        private void StartBuffering(PriroraConMonDevice device) =>
            device.TxBuffer.StartBuffering(this);

        private void StopBuffering(PriroraConMonDevice device) =>
            device.TxBuffer.StopBuffering(this);
    }
}
