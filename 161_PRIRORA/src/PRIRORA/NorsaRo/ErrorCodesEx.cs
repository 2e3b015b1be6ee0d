namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Specifies standard error codes.
    /// </summary>
    public static class ErrorCodesEx
    {
        /// <summary>
        /// Error code indicating a device has reported an error with DirectX
        /// </summary>
        public const ushort ERROR_CODE_GRAPHICS_ERROR = 0x01A4;
    }
}
