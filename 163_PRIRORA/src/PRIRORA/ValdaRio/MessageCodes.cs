/*
 * Defines the single-byte command codes exchanged with the device.
 * PriroraDeviceProtocol.SendMessageWaitForReply sends one of these codes and accepts only a reply
 * carrying the same code, so one constant names both a request and its answer. Not every byte
 * value is assigned.
 */
namespace PRIRORA.ValdaRio
{
	public static class MessageCodes
	{
        /// <summary>
        /// Leading zeros such as 01 and 09 are ordinary decimal literals, since C# has no octal
        /// form, so USB_DISCONNECT is nine.
        /// </summary>
        public const byte USB_GET_IS_TILE = 01;
        public const byte USB_GET_TILE_ID = 02;
        public const byte USB_PRINT_ERROR_CODE = 04;
        public const byte USB_INIT_TILE = 05;
        public const byte USB_RECONNECT_REQUIRED = 06;
        public const byte USB_DISCONNECT = 09;
        public const byte USB_START_DOWNLOAD_CMD = 10;
        public const byte USB_SEND_BLOCK_CMD = 11;
        public const byte USB_SAVE_DOWNLOAD_CMD = 12;
        public const byte USB_PROGRAM_ERROR = 13;
        public const byte USB_PROGRAM_DONE = 14;
        public const byte USB_RELOAD_FPGA = 15;
        public const byte USB_START_FIRMWARE_UPDATE = 16;

        public const byte USB_SEND_BLOCK_TYPE_BYTE = 17;
        public const byte USB_SEND_BLOCK_LENGTH = 18;
        public const byte USB_MONO_LED_EXTENDED_CMD_SET = 19;

        /// <summary>
        /// These three reuse the values 1 to 3, and 1 and 2 are also USB_GET_IS_TILE and
        /// USB_GET_TILE_ID. The value alone cannot tell them apart, so what they mean depends on
        /// where a message puts them.
        /// </summary>
        public const byte USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED = 1;
        public const byte USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_MAIN_LEVEL = 2;
        public const byte USB_MONO_LED_EXTENDED_CMD_SET_MONO_LED_ALT_LEVEL = 3;

        public const byte USB_SET_MONO_GLOBAL_INTENSITY = 20;
        public const byte USB_SET_MONO_LED = 21;
        public const byte USB_SET_MONO_LED_WORD = 22;

        public const byte USB_DO_FLASH = 27;
        public const byte USB_SET_BITMAP_DISPLAY = 28;
		public const byte USB_SET_FADER_MOTOR_ENABLE = 29;
        public const byte USB_SET_FADER_POSITION = 30;
        public const byte USB_SET_FADER_MOVE_THRESHOLD = 31;
        public const byte USB_DO_FADER_TOUCH_EVENT = 32;
        public const byte USB_DO_FADER_POSITION_EVENT = 33;
        public const byte USB_DO_SWITCH_EVENT = 34;
        public const byte USB_DO_ENCODER_TOUCH_EVENT = 35;
        public const byte USB_DO_ENCODER_DELTA_EVENT = 36;
        public const byte USB_SET_RGB_FLAG_INTENSITY = 37;
        public const byte USB_SET_BITMAP_DISPLAY_INTENSITY = 38;

        public const byte USB_SET_RGB_TRANSITION_TIME = 40;
        public const byte USB_SET_RGB_TRANSITION_COLOUR = 41;

        public const byte USB_REQUEST_CONTROL_STATES = 43;
		public const byte USB_INVERSE_DISPLAY = 44;
		public const byte USB_SET_BITMAP_DISPLAY_N_CONTRAST = 45;
		/// <summary>
		/// Every code here is a byte, so a new one must fit in 0 to 255 and avoid values already
		/// taken, including these out-of-sequence 84 and 85.
		/// </summary>
		public const byte USB_START_FADER_TOUCH_CALIBRATION = 84;
		public const byte USB_FADER_TOUCH_CALIBRATION_DONE = 85;
		public const byte USB_UPDATE_COMP_METER_POSITION = 91;
		public const byte USB_SET_COMP_METER_BACKLIGHT = 92;

        public const byte USB_RGB_DISPLAY_GRAPHICS = 100;
        public const byte USB_SEND_16BIT_RGB_BMP_BLOCK = 101;
        public const byte USB_SEND_GRAPHICS_OBJECT_VALUES = 102;

        public const byte USB_SEND_MOUSE_CONTROL = 105;
        public const byte USB_SEND_KEYBOARD_CONTROL = 106;

        public const byte USB_SEND_SPCP_DATA = 107;
        public const byte USB_RECEIVE_SPCP_DATA = 108;

    }
}
