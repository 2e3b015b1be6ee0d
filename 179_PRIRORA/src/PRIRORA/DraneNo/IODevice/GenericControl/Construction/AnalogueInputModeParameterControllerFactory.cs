namespace PRIRORA.DraneNo.IODevice.GenericControl.Construction
{
    using PRIRORA.WelveZo;
    using PRIRORA.IONet.GenericControl.Construction;

    /// <summary>
    /// Builds an enum controller from an analogue input mode parameter
    /// </summary>
    public sealed class AnalogueInputModeParameterControllerFactory : EnumParameterControllerFactory<AnalogueInputMode>
    {
    }
}
