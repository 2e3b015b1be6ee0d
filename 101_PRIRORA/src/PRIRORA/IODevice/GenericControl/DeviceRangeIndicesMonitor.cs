using System;
using IODevice.GenericControl;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// Forwards the allocated indices to the toolbar arguments each time the allocation reports a
  /// change.
  /// </summary>
  public class DeviceRangeIndicesMonitor
  {
    private readonly ToolbarProviderPluginEventArgs _deviceRangeIndices;
    private readonly IReportsAllocatedIndices _indexAllocations;

    public DeviceRangeIndicesMonitor
      (AssignerRegularity deviceRegularity, IReportsAllocatedIndices indexAllocations)
    {
      // Nothing is forwarded until the first change event; the indices allocated at construction
      // are not sent.
      _deviceRangeIndices =
        new ToolbarProviderPluginEventArgs(deviceRegularity);
      _indexAllocations = indexAllocations;
      _indexAllocations.AllocatedIndicesChanged
        += IndexAllocationsChanged;
    }

    private void IndexAllocationsChanged(object sender, EventArgs e)
    {
      _deviceRangeIndices.EditXmlFileAndDeleteImage
        (_indexAllocations.AllocatedIndices);
    }
  }
}
