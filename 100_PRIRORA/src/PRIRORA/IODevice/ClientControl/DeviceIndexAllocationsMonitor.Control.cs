using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.ClientControl
{
    public sealed partial class DeviceIndexAllocationsMonitor
    {
        /// <summary>
        /// Watches the list of allocated device indices that the device control publishes for the regularity: the
        /// integer-list function named after the regularity.
        /// </summary>
        private EventAssignerControl allocationsControl;

        private void SaveConfig(AssignerFunctionLocation serverLocation)
        {
            allocationsControl = new EventAssignerControl(deviceRegularity.ToString(), AssignerRegularity.IntegerList, 0, 0);
            allocationsControl.DisplayChanged += OnDisplay;
            allocationsControl.PrepareChanged += OnPrepare;
            allocationsControl.AssignToCorrespondingFunction(serverLocation);
        }
    }
}
