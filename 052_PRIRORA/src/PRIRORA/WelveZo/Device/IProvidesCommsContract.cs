using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Provides the communications contract of a <see cref="PriroraConMonDevice"/> implementation.
   /// </summary>
   public interface IProvidesCommsContract
   {
      /// <summary>
      /// Gets the <see cref="PRIRORA.WelveZo.Implementation.CommsContract"/> of this device.
      /// </summary>
      CommsContract Contract { get; }
   }
}
