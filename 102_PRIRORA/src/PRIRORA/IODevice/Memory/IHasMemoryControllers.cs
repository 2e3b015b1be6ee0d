using System;


namespace PRIRORA.IODevice.Memory
{
  /// <summary>
  /// Controllers are indexed by zero-based connector, from 0 to NumberOfControllers minus one.
  /// </summary>
  public interface IHasMemoryControllers
  {
    /// <summary>
    /// Number of memory controllers
    /// </summary>
    int NumberOfControllers { get; }

    /// <summary>
    /// Returns device memory controller at the specified zero-based index (connector)
    /// </summary>
    /// <param name="index">zero-based index of the memory controller</param>
    /// <returns>memory controller</returns>
    MemoryController GetIOMemoryController(int index);
  }
}
