namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Specifies standard message IDs.
    /// </summary>
    public static class MessageCodesEx
    {
        /// <summary>
        /// USB_SET_RGB_OEN (0x2D = 45) 
        /// </summary>
        public const byte USB_SET_RGB_OEN = 0x2D;

        /// <summary>
        /// USB_DO_FADER_POSITION_REACHED_EVENT (0x33 = 51)
        /// </summary>
        public const byte USB_DO_FADER_POSITION_REACHED_EVENT = 0x33;

        /// <summary>
        /// USB_DO_BACKSTOP_PFL_DETECT_EVENT = 0x34 (52)
        /// </summary>
        public const byte USB_DO_BACKSTOP_PFL_DETECT_EVENT = 0x34;

        /// <summary>
        /// USB_SET_RGB_MAIN_COLOUR_EX = 0x38 (56)
        /// </summary>
        public const byte USB_SET_RGB_MAIN_COLOUR_EX = 0x38;

        /// <summary>
        /// USB_SET_RGB_ALT_COLOUR_EX = 0x39 (57)
        /// </summary>
        public const byte USB_SET_RGB_ALT_COLOUR_EX = 0x39;

        /// <summary>
        /// USB_SET_RGB_TRANSITION_COLOUR_EX = 0x3A (58)
        /// </summary>
        public const byte USB_SET_RGB_TRANSITION_COLOUR_EX = 0x3a;

        /// <summary>
        /// USB_SET_RGB_LED_EX = 0x3B (59)
        /// </summary>
        public const byte USB_SET_RGB_LED_EX = 0x3b;

        /// <summary>
        /// Set or clear hibernation
        /// </summary>
        public const byte USB_SET_HIBERNATION = 0x47;

        /// <summary>
        /// USB_GET_SOFTWARE_VERSION_INT = 0x4B = 75
        /// </summary>
        public const byte USB_GET_SOFTWARE_VERSION_INT = 0x4B;

        /// <summary>
        /// USB_GET_HW_VERSION = 0x4E = 78
        /// </summary>
        public const byte USB_GET_HW_VERSION = 0x4E;

        /// <summary>
        /// USB_CMD_ID_ACK = 0x63 (99) 
        /// </summary>
        public const byte USB_CMD_ID_ACK = 0x63;
    }
}
