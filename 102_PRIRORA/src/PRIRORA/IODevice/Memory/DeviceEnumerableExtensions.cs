/*
 * Returns the first device at the given daisy chain index that implements IControllableDevice and
 * claims the given control-memory address, or null if none does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IODevice.Memory
{
  public static class DeviceEnumerableExtensions
  {
    public static IControllableDevice GetControllableDevice(this IEnumerable<DeviceDriverBase> devices,
                                                            int daisyChainIndex, int addressInControlMemory)
    {
      return devices
        .Where(device => device.IndexOnHost == daisyChainIndex)
        .OfType<IControllableDevice>()
        .FirstOrDefault(cDevice => cDevice.OperatesInMemoryLocation((uint) addressInControlMemory));
    }
  }
}
