namespace PRIRORA.IODevice
{
    /// <summary>
    /// Describes a component that applies REMOTEC redundancy logic to physical hardware which is not directly applied to
    /// hardware from the host; a component that requires additional information from its own device driver to apply
    /// hardware redundancy.
    /// <para>
    /// As an example, the AES1 card applies all of its redundancy logic on an rti_PCE level by utilising certain device
    /// GPIO pins, hence the AES1 class implements the <see cref="IAppliesRedundancyToHardware" /> directly. However,
    /// the EasyIP device utilises a single jumper to control one of its redundant input streams, hence
    /// EasyIP and the R-LVL devices instead implement this interface.
    /// </para>
    /// </summary>
    public interface IHasConfigurableHardwareRedundancy : IHasRedundancy, IDiagnosticComponent, ICanRequestSetRedundancyEnabledState
    {
        /// <summary>
        /// Stores the interface to set RE states into the device driver.
        /// </summary>
        void StoreRedundancyEnabledStateSetter(SetHardwareRedundancyStatus value);
    }
}
