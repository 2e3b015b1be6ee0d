/*
 * Shows the assigned device driver's classification as a segmented display function. It pushes a
 * new value to displays whenever the driver reference changes and ignores any input.
 */
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace IODevice.GenericControl
{
    class DeviceClassificationFunction : AssignerFunction, IDeviceControlComponent
    {
        DeviceDriverBase deviceDriver;

        public DeviceClassificationFunction(AssignerRegularity regularity,
                                      int        index)
            : base(new FunctionId("DeviceClassification", regularity, index),
                   DisplayAs.Segmented14, new ClassificationsValueEventArgs()) {}

        public DeviceDriverBase DeviceDriver {
            get => deviceDriver;
            set {
                // Reassigning the same driver object sends nothing again.
                if (ReferenceEquals(deviceDriver, value))
                    return;
                deviceDriver = value;
                // Clearing the driver sends an empty classification, so displays do not keep
                // showing the previous one.
                SendToDisplays(deviceDriver == null 
                                   ? new ClassificationsValueEventArgs()
                                   : new ClassificationsValueEventArgs(deviceDriver.Classification));
            }
        }

        protected override void Input(ValueEventArgs e) {}

        public class Builder : IBuildsDeviceControlComponent
        {
            /// <summary>
            /// Lets a component factory create one instance per regularity and index without naming
            /// this type.
            /// </summary>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity,
                                                                                int        index)
                => new DeviceClassificationFunction(regularity, index);
        }
    }
}
