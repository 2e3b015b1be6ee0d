/*
 * Declares three members: one sends operation arguments and reports success, one reports readiness
 * to transmit, one requests validation.
 */
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;

namespace PRIRORA.WelveZo.Device
{
   public interface ITxManagerDelegate
   {
      bool TransmitArguments(PRIRORA.WelveZo.Implementation.Operations.Arguments args);

      bool ReadyToTransmit();

      void TryValidate();
   }
}
