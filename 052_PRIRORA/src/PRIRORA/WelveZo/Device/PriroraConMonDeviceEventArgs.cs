/*
 * Event data holding one PriroraConMonDevice, set once in the constructor and exposed read-only.
 */
namespace PRIRORA.WelveZo.Device
{
  using System;

  public class PriroraConMonDeviceEventArgs : EventArgs
  {
    public PriroraConMonDeviceEventArgs(PriroraConMonDevice priroraConMonDevice)
    {
      device = priroraConMonDevice;
    }

    public PriroraConMonDevice PriroraConMonDevice
    {
      get { return device; }
    }

    /// <summary>
    /// Readonly, so the device cannot be replaced after construction.
    /// </summary>
    private readonly PriroraConMonDevice device;
  }
}
