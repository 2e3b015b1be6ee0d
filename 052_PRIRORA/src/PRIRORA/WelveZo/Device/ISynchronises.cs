using WelveZo.Device;
using System;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Indicates that the implementing type can synchronise its settings with a serving device.
   /// </summary>
   public interface ISynchronises
   {
      /// <summary>
      /// Gets a Boolean value indicating whether this instance's synchronisation is up to date.
      /// </summary>
      bool IsSynchronised
      {
         get;
      }

      /// <summary>
      /// Instructs the receiver to ensure that its synchronised settings are representative of all
      /// synchronised data exposed by the serving device.
      /// </summary>
      /// <returns>True if synchronisation is in progress (initiated as a result of this call, or previously),
      /// otherwise false.</returns>
      bool Synchronise();
   }
}
