/*
 * Maps each AES output pair clock selection to its display text; Incoming is shown as "Input", not
 * under its enum name.
 */
using PRIRORA.NetworkTypes.IODevice;
using System;

namespace PRIRORA.DisplayUtils
{
    public static class AesOutputPairClockSelectionNames
    {
        public static string FullDisplayName(this AesOutputPairSettings.ClockSelection clockSelection)
        {
            switch (clockSelection)
            {
                case AesOutputPairSettings.ClockSelection.Internal:
                    return "Internal";
                case AesOutputPairSettings.ClockSelection.Incoming:
                    return "Input";
                default:
                    // Any other value, such as an integer cast to the enum, throws instead of
                    // falling back to ToString().
                    throw new ArgumentOutOfRangeException(nameof(clockSelection));
            }
        }
    }
}
