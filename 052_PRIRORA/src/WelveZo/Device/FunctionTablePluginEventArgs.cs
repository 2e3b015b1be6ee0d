/*
 * Abstract base implementing ILooksUpDevices explicitly, with both members throwing
 * NotSupportedException, so device lookup through the interface always fails.
 */
namespace WelveZo.Device
{
  using System;

  using PRIRORA.WelveZo.Device;

  internal abstract class FunctionTablePluginEventArgs : ILooksUpDevices
  {
    PriroraConMonDevice[] ILooksUpDevices.AllDevices
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    PriroraConMonDevice[] ILooksUpDevices.GetDevices(DanteFacade.DeviceId deviceId)
    {
      throw new NotSupportedException();
    }
  }
}
