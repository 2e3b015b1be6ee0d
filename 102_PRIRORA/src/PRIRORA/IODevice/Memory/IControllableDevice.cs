using System;


namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  /// A device is both a memory context and an async change handler; a write to any address it
  /// operates in drives the device.
  /// </summary>
  public interface IControllableDevice : IMemoryContext, IHandlesAsyncMemoryChanges
  {
    /// <summary>
    /// Returns true if this device operates in the memory location
    /// </summary>
    /// <param name="address">address in question</param>
    /// <returns>True if write into memory address operates the device</returns>
    bool OperatesInMemoryLocation(uint address);
  };
}
