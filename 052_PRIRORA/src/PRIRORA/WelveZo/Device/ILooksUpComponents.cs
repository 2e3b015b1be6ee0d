using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Defines methods used to lookup <see cref="PriroraConMonDeviceComponent"/>-derived instances (”component actors”).
   /// </summary>
   public interface ILooksUpComponents
   {
      /// <summary>
      /// Gets a Boolean value indicating whether all expected components have been located.
      /// </summary>
      bool IsComposed { get; }

      /// <summary>
      /// Gets the known components keyed by their <see cref="ComponentId"/>.
      /// </summary>
      Dictionary<ComponentId, PriroraConMonDeviceComponent> ComponentsById { get; }

      /// <summary>
      /// Retrieves the component with the specified <see cref="ComponentId"/>.
      /// </summary>
      /// <param name="componentId">Identifies the component of interest.</param>
      /// <returns>Component implementation, if known; otherwise <c>null</c>.</returns>
      PriroraConMonDeviceComponent GetComponent(ComponentId componentId);

      /// <summary>
      /// Gets the device contract version agreed by the client, if agreement was reached.
      /// </summary>
      Version? ValidatedDeviceContractVersion { get; }
   }
}
