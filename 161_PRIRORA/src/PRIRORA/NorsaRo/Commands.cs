namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// The tile commands that BroadcastRgbLed sends: the extended RGB messages, which carry a 16-bit LED number.
    /// </summary>
    public enum Commands : byte
    {
        SetRgb = MessageCodesEx.USB_SET_RGB_MAIN_COLOUR_EX,
        SetAltRgb = MessageCodesEx.USB_SET_RGB_ALT_COLOUR_EX,
        SetLed = MessageCodesEx.USB_SET_RGB_LED_EX,
    }
}
