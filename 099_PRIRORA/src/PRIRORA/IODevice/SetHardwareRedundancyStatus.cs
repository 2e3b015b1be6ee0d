namespace PRIRORA.IODevice
{
    /// <summary>
    /// Delegate that allows a device driver to notify its host controller that it should apply its hardware redundancy
    /// from the device driver level, i.e. a redundant driver that cannot simply match its state result to a component
    /// such as a GPIO line.
    /// </summary>
    /// <param name="element">The component whose redundancy status is being changed.</param>
    /// <param name="status">Whether or not the hardware redundancy status is to be set.</param>
    public delegate void SetHardwareRedundancyStatus(IHasConfigurableHardwareRedundancy element, bool status);
}
