namespace PRIRORA.USBTiles
{
    using DeviceManagement;
    using NetworkTypes;

    /// <summary>
    /// Control to display knob data to OLED
    /// </summary>
    public interface IMenuTileBitmapDisplayControl : IDisplaysLegendOrValue
    {
        /// <summary>
        /// The location picks which button label position the args are drawn at.
        /// </summary>
        void DisplayButtonLabel(FPButtonLabelAssignerControl.Location location, ValueEventArgs args);

        void DisplayFPLabel(ValueEventArgs args);
    }
}
