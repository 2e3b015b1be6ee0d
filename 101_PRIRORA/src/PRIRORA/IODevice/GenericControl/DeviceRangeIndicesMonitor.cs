using System;
using IODevice.GenericControl;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// Forwards the allocated indices to the device regularity's integer list function each time the
  /// allocation reports a change.
  /// </summary>
  public class DeviceRangeIndicesMonitor
  {
    private readonly IntListFunction _deviceRangeIndices;
    private readonly IReportsAllocatedIndices _indexAllocations;

    public DeviceRangeIndicesMonitor
      (AssignerRegularity deviceRegularity, IReportsAllocatedIndices indexAllocations)
    {
      // Nothing is forwarded until the first change event; the indices allocated at construction
      // are not sent.
      _deviceRangeIndices =
        new IntListFunction(deviceRegularity);
      _indexAllocations = indexAllocations;
      _indexAllocations.AllocatedIndicesChanged
        += IndexAllocationsChanged;
    }

    private void IndexAllocationsChanged(object sender, EventArgs e)
    {
      _deviceRangeIndices.SetValues
        (_indexAllocations.AllocatedIndices);
    }
  }
}
