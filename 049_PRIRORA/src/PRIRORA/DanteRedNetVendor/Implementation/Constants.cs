/*
 * Gathers the protocol numbers shared by the composer and the deserializer: the vendor id, command
 * codes, header message types and unit identifiers.
 */
using DanteFacade.ConMon;

namespace PRIRORA.DanteRedNetVendor.Implementation
{
    public static class Constants {
        
        /// <summary>
        /// Builds a new VendorId from the same six bytes on every access.
        /// </summary>
        public static VendorId RedNetVendorId => new VendorId(new byte[] {82, 101, 100, 110, 101, 116});

        /// <summary>
        /// Each value is written as the first byte of a composed command record.
        /// </summary>
        public enum Command : byte {
            LedTestModeOn = 0,
            LedTestModeOff = 1,
            PanelLockOn = 2,
            PanelLockOff = 3,
            ClearOvers = 4,
            SetTrimHeadroom = 5,
            SetTrimMaxGain = 6,
            SetTrimMaxAtten = 7,
            SetGainDisplayOffset = 8,
            SetChannelGain = 9,
            SetChannelPad = 10,
            SetChannelImpedence = 11,
            SetChannelPhantom = 12,
            SetChannelPhase = 13,
            SetChannelHpf = 14,
            SetTrimEnabled = 15
        }

        /// <summary>
        /// Compared with the header's second field. Composed messages use StatusRequest and
        /// Command, and the deserializer has body parsers only for UnitChange and Command.
        /// </summary>
        public enum Type : uint {
            StatusRequest = 1,
            UnitChange = 3,
            Command = 6,
            Unknown = 7
        }

        public enum Unit : uint {
            None = 0,
            Mp8R = 8
        }
    }
}
