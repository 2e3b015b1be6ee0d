/*
 * Prepares the driver's types: ComposeDriver registers the listed parameter id enums with Snapshot
 * as known types, then registers the parameter factory lookups.
 */
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // The list names DeviceParameterId and each channel parameter id enum, including those
            // of the snapshottable digital output and GPIO output drivers; a new one goes here
            // too.
            PRIRORA.IODevice.Snapshotting.Snapshot.AddKnownTypes(
                typeof(DeviceParameterId), 
                typeof(AnalogueInputParameterId),
                typeof(AnalogueInputWithMicParameterId),
                typeof(AnalogueInputWithLineGainParameterId),
                typeof(AnalogueOutputParameterId),
                typeof(DigitalInputParameterId),
                typeof(DigitalOutputParameterId), 
                typeof(DigitalInputPairParameterId),
                typeof(GpioInputParameterId),
                typeof(GpioOutputParameterId),
                typeof(GpioOutputWithoutOwnershipParameterId)
            );

            ComposeAdditionalParts();
        }

        private static void ComposeAdditionalParts()
        {
            // The factories of every parameter id enum above, which the channel and device drivers build
            // their parameters with.
            PRIRORA.IODevice.Control.ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(ParameterFactoryLookups.All);
        }
    }
}
