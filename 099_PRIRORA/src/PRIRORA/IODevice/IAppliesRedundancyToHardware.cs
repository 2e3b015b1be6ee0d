namespace PRIRORA.IODevice
{
    using PRIRORA.NetworkTypes.IODevice;

    /// <summary>
    /// Describes a component that <b>directly</b> applies (possibly complex) REMOTEC redundancy logic to physical hardware.
    /// <para>
    /// As an example, the AES1 card applies all of its redundancy logic on an rti_PCE level by utilising certain device
    /// GPIO pins, hence the AES1 class implements the IAppliesRedundancyToHardware directly. However, the EasyIP device
    /// utilises a single jumper to control one of its redundant input streams, hence EasyIP and the R-LVL devices instead
    /// implement the <see cref="IHasConfigurableHardwareRedundancy" /> interface.
    /// </para>
    /// <para>
    /// Furthermore, the AES2 card with the Rocky RHC2 backplane implements a dual stream level of redundancy which takes into
    /// account the primary, secondary, and device-local redundancy state, hence implements this interface.
    /// </para>
    /// </summary>
    public interface IAppliesRedundancyToHardware
    {
        /// <summary>
        /// The number of 'devices' that report redundancy status to a host.
        /// </summary>
        int NumReportedStatuses { get; }

        /// <summary>
        /// The number of devices individually settable in the redundancy state of. This differs from NumReportedStatuses in
        /// that this property indicates the number of degrees of freedom that the device driver's matrix can be controlled in;
        /// we impose the restriction that the matrix is a square matrix and same-port redundancy is prohibited. The matrix
        /// diagonal is filled with ones to respect these restrictions.
        /// </summary>
        int NumSettableStates { get; }

        /// <summary>
        /// A value indicating whether this device controls inputs 1/2, 3/4, etc in pairs, or whether it controls each individual
        /// input.
        /// </summary>
        bool SetsRedundancyInPairs { get; }

        /// <summary>
        /// Retrieves a tuple containing in (index, 2x index) the i'th primary and i'th second port index.
        /// </summary>
        /// <param name="index">The index to obtain from.</param>
        /// <returns>An index pair which allows you to identify both the primary and the redundant ports.</returns>
        PrimarySecondaryPortIndicesPair GetPrimarySecondaryPortIndicesPair(int index);

        /// <summary>
        /// Applies the set of redundancy states to the hardware. This method may or may not interpret the passed redundant
        /// states array. In most cases the array is passed directly to the driver. In cases where the device implements
        /// "same port" redundancy, the states are pairified which means that the second element in a pair is interpeted to
        /// dictate whether or not the first element in the pair is redundant or not.
        /// </summary>
        /// <param name="redundantStates">The array of redundant states.</param>
        void ApplyRedundantStatesToHardware(bool[] redundantStates);
    }
}
