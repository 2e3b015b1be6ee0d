using System;


namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  /// Returning false leaves the changed memory to the operator-interface socket, so return true
  /// only when the devices fully handled it.
  /// </summary>
  public interface IHandlesAsyncMemoryChanges
  {
    /// <summary>
    /// Called when the device control memory has been changed
    /// </summary>
    /// <param name="memoryWindow">read-only memory segment describing region where memory was changed, memory itself, and detected device types</param>
    /// <returns>True is handled by devices and no further action is required (clear queue).  False (default) will pass the contents of the memory to operator-interface socket for handling.</returns>
    bool HandleMemoryChanged(MemoryWindow memoryWindow);
  }
}
