using System;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using DanteDotNet;


namespace PRIRORA.WelveZo.Device.TxBuffering
{
   /// <summary>
   /// Requests that all [Dante Prirora] devices buffer their transmissions.
   /// </summary>
   /// <remarks>
   /// Implementations must be exported through MEF.
   /// </remarks>
   public interface IRequestsGlobalPriroraConMonTxBuffering
   {
      /// <summary>
      /// Gets a Boolean value indicating whether [Dante Prirora] devices should buffer transmissions.
      /// </summary>
      bool RequestedState
      {
         // True means this requester currently wants every device to buffer transmissions.
         get;
      }

      /// <summary>
      /// This event triggers when <see cref="RequestedState"/> changes.
      /// </summary>
      event EventHandler RequestedStateChanged;
   }
}
