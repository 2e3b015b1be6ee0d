/*
 * Holds the UInt16 error codes the program uses to name failure conditions, such as bad command,
 * LED, display, fader or page numbers, flash access and connection errors.
 */
using System;

namespace PRIRORA.ValdaRio
{
	public static class ErrorCodes
	{
		/// <summary>
		/// These are compile-time constants, so other assemblies embed the numbers and must be
		/// rebuilt if one changes.
		/// </summary>
		public const UInt16 ERROR_CODE_INVALID_USB_COMMAND = 404;
		public const UInt16 ERROR_CODE_INVALID_RGB_LED_NUMBER = 405;
		public const UInt16 ERROR_CODE_INVALID_MONO_LED_NUMBER = 406;
		public const UInt16 ERROR_CODE_INVALID_DISPLAY_NUMBER = 407;
		public const UInt16 ERROR_CODE_INVALID_FADER_NUMBER = 408;
		public const UInt16 ERROR_CODE_INVALID_PAGE_NUMBER = 409;
		public const UInt16 ERROR_CODE_CANNOT_OPEN_FLASH_DEVICE = 410;
		public const UInt16 ERROR_CODE_CANNOT_GET_FLASH_INFO = 411;
		public const UInt16 ERROR_CODE_PROGRAM_ERROR = 412;
		public const UInt16 ERROR_CODE_USB_RX_PACKET_ERROR = 413;
		public const UInt16 ERROR_CODE_CONNECTION_ERROR = 416;
		public const UInt16 ERROR_CODE_INVALID_RGB_TYPE = 417;
		public const UInt16 ERROR_CODE_INVALID_RESISTANCE_SATURATION = 418;
	}
}
