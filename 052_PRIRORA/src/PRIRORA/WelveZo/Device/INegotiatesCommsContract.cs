using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Device;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Provides negotiation support for the <see cref="PRIRORA.WelveZo.Implementation.CommsContract"/>.
   /// </summary>
   public interface INegotiatesCommsContract : IProvidesCommsContract
   {
      /// <summary>
      /// Gets the set of device contract <see cref="Version"/>s that this device is able to support.
      /// </summary>
      HashSet<Version> SupportedDeviceContractVersions { get; }

      /// <summary>
      /// Gets the <see cref="PRIRORA.WelveZo.Implementation.CommsContract"/> received from the client following validation.
      /// </summary>
      PRIRORA.WelveZo.Implementation.CommsContract ReceivedContract { get; }

      /// <summary>
      /// Gets the <see cref="PRIRORA.WelveZo.Device.AgreementStatus"/> of the contract.
      /// </summary>
      AgreementStatus AgreementStatus { get; }

      /// <summary>
      /// Event triggered when <see cref="AgreementStatus"/> transitions to anything other than <see cref="AgreementStatus.Pending"/>.
      /// </summary>
      event EventHandler AgreementStatusChanged;
   }
}
