using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib.Platform.Composition;

namespace WelveZo.Device
{
   /// <summary>
   /// Sits within the MEF framework, monitoring instances of <see cref="IRequestsGlobalPriroraConMonTxBuffering"/> and
   /// instructs all <see cref="PriroraConMonDevice"/>s to activate or deactivate transmission buffering when at least one
   /// instance of the former reports that the latter is requested.
   /// </summary>
   [PartCreationPolicy(CreationPolicy.Shared)]
   [Export(typeof(IServerBootstrapComponent))]
   internal sealed class GlobalTxBufferingCoordinator : ServerBootstrapComponent
   {
      /// <summary>
      /// Contains instances of <see cref="IRequestsGlobalPriroraConMonTxBuffering"/> that currently
      /// report <see cref="IRequestsGlobalPriroraConMonTxBuffering.RequestedState"/> as true.
      /// </summary>
      private readonly HashSet<IRequestsGlobalPriroraConMonTxBuffering> requestingInstances = new HashSet<IRequestsGlobalPriroraConMonTxBuffering>();

      /// <summary>
      /// Assembles an instance from instances of <see cref="IRequestsGlobalPriroraConMonTxBuffering"/> that have been MEF-exported.
      /// </summary>
      /// <param name="requesters">All <see cref="ImportManyAttribute"/>-imported instances.</param>
      [ImportingConstructor]
      private GlobalTxBufferingCoordinator(
         [ImportMany]
         IEnumerable<IRequestsGlobalPriroraConMonTxBuffering> requesters)
      {
         // Requesters that already report true at construction are not added to the set; they only
         // count once they raise RequestedStateChanged.
         foreach (var txBuffering in requesters)
         {
            //
            // Register for notifications on these instances...
            //
            txBuffering.RequestedStateChanged += HandleRequestedStateChanged;
         }
      }

      /// <summary>
      /// Returns the appropriate lambda to invoke on all <see cref="PriroraConMonDevice"/>s when we know whether
      /// or not to buffer an outgoing transmission.
      /// </summary>
      /// <param name="buffer">Supplied from <see cref="UpdateBuffering"/>.</param>
      /// <returns>Desired lambda. Never <c>null</c>.</returns>
      private System.Action<PriroraConMonDevice> GetBufferingAction(bool buffer)
      {
         if (buffer)
         {
            // Both actions pass this coordinator as the token, so a device's buffer can count this
            // instance as one holder among other token owners.
            return StartBuffering;
         }

         return StopBuffering;
      }

      /// <summary>
      /// Evaluates whether or not <see cref="PriroraConMonDevice"/>s need to activate or deactivate their transmission
      /// buffers, and informs them of the change if warranted.
      /// </summary>
      /// <param name="source">Instance reporting a change of its <see cref="IRequestsGlobalPriroraConMonTxBuffering.RequestedState"/>.</param>
      private void UpdateBuffering(IRequestsGlobalPriroraConMonTxBuffering source)
      {
         // The set itself is the lock, so concurrent change events are applied one at a time and
         // the state before the change is measured consistently.
         lock (requestingInstances)
         {
            bool wasBuffering = requestingInstances.Count > 0;

            //
            // Add the specified source instance if it requested us to buffer outgoing instructions,
            // otherwise remove it from the set...
            //
            if (source.RequestedState)
            {
               // A duplicate true report, from a source already in the set, changes nothing and
               // returns early.
               if (!requestingInstances.Add(source))
               {
                  return;
               }
            }
            else if (!requestingInstances.Remove(source))
            {
               // A false report from a source that was never in the set also returns early, so no
               // spurious StopBuffering is sent.
               return;
            }

            //
            // Determine if we need to modify the buffers...
            //
            bool isBuffering = requestingInstances.Count > 0;

            // Devices are told only on a transition: 0→1 requesters starts buffering and 1→0 stops
            // it. Going from 1 to 2 requesters, or from 2 to 1, leaves the devices alone.
            if (wasBuffering == isBuffering)
            {
               return;
            }

            var action = GetBufferingAction(isBuffering);

            // Only devices registered at the moment of the transition are told; a device
            // registered later is not sent the current state here.
            foreach (PriroraConMonDevice device in DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>())
            {
               action(device);
            }
         }
      }

      /// <summary>
      /// Subscribe to state changes, and employ any changes.
      /// </summary>
      /// <param name="sender">Instance of <see cref="IRequestsGlobalPriroraConMonTxBuffering"/> that emits the change.</param>
      /// <param name="e">Ignored.</param>
      private void HandleRequestedStateChanged(object sender, System.EventArgs e)
      {
         // The sender is cast directly; an event raised with any other sender throws
         // InvalidCastException.
         UpdateBuffering((IRequestsGlobalPriroraConMonTxBuffering)sender);
      }

      /// <summary>
      /// Instructs the device to begin buffering.
      /// </summary>
      /// <param name="device">Device.</param>
      private void StartBuffering(PriroraConMonDevice device)
      {
         device.TxBuffer.StartBuffering(this);
      }

      /// <summary>
      /// Instructs the device to stop buffering.
      /// </summary>
      /// <param name="device">Device.</param>
      private void StopBuffering(PriroraConMonDevice device)
      {
         device.TxBuffer.StopBuffering(this);
      }
   }
}
