using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Device
{
   /// <summary>
   /// Defines behaviours exhibited by objects responsible for looking up <see cref="PriroraConMonDevice"/> instances.
   /// </summary>
   public interface ILooksUpDevices
   {
      /// <summary>
      /// Gets <see cref="PriroraConMonDevice"/> objects, one for every known device.
      /// </summary>
      PriroraConMonDevice[] AllDevices
      {
         get;
      }

      /// <summary>
      /// Gets <see cref="PriroraConMonDevice"/> objects, one for every known device serving the specified <see cref="DanteFacade.DeviceId"/>.
      /// </summary>
      PriroraConMonDevice[] GetDevices(DanteFacade.DeviceId deviceId);
   }
}
