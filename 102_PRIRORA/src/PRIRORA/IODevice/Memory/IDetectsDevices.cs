using System;


namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  /// Detection works on one eight-word control block and reports through the ref parameter which
  /// type the factory should build.
  /// </summary>
  public interface IDetectsDevices
  {
    /// <summary>
    /// Detects a device from the control memory
    /// </summary>
    /// <param name="controlMemory">8 words of device control memory</param>
    /// <param name="offsetIntoMemory">Offset into the board memory map (memory specific to connector)</param>
    /// <param name="detectedDeviceType">Type to create upon detection</param>
    /// <returns>True if device can be created.</returns>
    bool TryDetectDevice(uint[] controlMemory, uint offsetIntoMemory, ref Type detectedDeviceType);

    /// <summary>
    /// Factory used to create drivers for detected types.
    /// </summary>
    ICreatesDeviceDrivers DeviceFactory { get; }
  }
}
