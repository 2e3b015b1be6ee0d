using WelveZo.Device;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Defines properties controlling the behaviour of a <see cref="PriroraConMonDevice"/> implementation.
   /// </summary>
   public interface ISpecifiesDevicesBehaviour
   {
      /// <summary>
      /// Gets a Boolean value indicating whether a <see cref="PriroraConMonDevice"/> implementation allows
      /// descendants to send messages when its <see cref="IValidatesState.IsValid"/> property returns <c>false</c>.
      /// </summary>
      bool AllowsOfflineChanges
      {
         // When true, components may send messages even while IsValid is false.
         get;
      }
   }
}
