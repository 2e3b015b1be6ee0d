namespace PRIRORA.DraneNo.IODevice.GenericControl.Construction
{
    using PRIRORA.IONet.GenericControl.Construction;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Factory for a led colour parameter controller
    /// </summary>
    public sealed class LedColourParameterControllerFactory : EnumParameterControllerFactory<LedColourType>
    {
    }
}
