/*
 * Single-bit masks for the general status byte: AND one with the byte to test its flag; bits 0x01
 * to 0x40 each have a mask.
 */
namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Flags masks for general status byte
    /// </summary>
    public static class GeneralStatus
    {
        public const byte VideoSyncsMask = 0x01;
        public const byte GenLockedMask = 0x02;
        public const byte RxingMidiMask = 0x04;
        public const byte RxingMidiQfTcMask = 0x08;
        public const byte RxingTcMask = 0x10;
        public const byte RxingIncDecTxMask = 0x20;
        public const byte Rs422RxRxedMask = 0x40;
    }
}
