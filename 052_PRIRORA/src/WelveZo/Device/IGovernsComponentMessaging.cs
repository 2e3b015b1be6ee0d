using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device
{
   /// <summary>
   /// Defines the rules governing transmission by <see cref="PriroraConMonDeviceComponent"/> instances.
   /// </summary>
   internal interface IGovernsComponentMessaging
   {
      /// <summary>
      /// Gets a Boolean value indicating if the component requests transmission buffering be enabled on the
      /// client device.
      /// </summary>
      bool RequiresTxBuffering
      {
         // A true value here asks for buffering of this component's transmissions on the client
         // device.
         get;
      }

      /// <summary>
      /// Gets a Boolean value indicating if the component requests synchronisation (of general device state) be
      /// sent to the client device.  
      /// </summary>
      bool RequiresSynchronisation
      {
         get;
      }

      /// <summary>
      /// Gets a Boolean value indicating if components are allowed to send messages while the device
      /// is not (yet) validated.
      /// </summary>
      bool AllowsOfflineChanges
      {
         get;
      }

      /// <summary>
      /// Returns a <see cref="bool"/> value indicating whether messages sent by the specified component are allowed to pass
      /// to the device, or whether they should be discarded.
      /// </summary>
      /// <param name="component">Source of the message.</param>
      /// <param name="message">Message to be sent.</param>
      /// <returns>False if the message is to be discarded; otherwise, true.</returns>
      bool AllowsMessage(PriroraConMonDeviceComponent component, object message);

      /// <summary>
      /// Handle previously rejected or pended messages.
      /// </summary>
      /// <param name="messages">Enumerates rejected or pended messages.</param>
      /// <returns>True if any of the messages can be resent; otherwise, false.</returns>
      bool HandlePendingMessages(IEnumerable<KeyValuePair<PriroraConMonDeviceComponent, object>> messages);

      /// <summary>
      /// Raised when any of the properties of this instance may return an alternate value.
      /// </summary>
      event EventHandler PolicyChanged;
   }
}
