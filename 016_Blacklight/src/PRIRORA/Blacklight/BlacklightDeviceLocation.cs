namespace PRIRORA.Blacklight
{
    /// <summary>
    ///     Defines possible internal or external location for a Blacklight device
    /// </summary>
    public enum BlacklightDeviceLocation
    {
        /// <summary>
        ///     Device is internal.
        /// </summary>
        Internal,

        /// <summary>
        ///     Device is external.
        /// </summary>
        External
    }
}
