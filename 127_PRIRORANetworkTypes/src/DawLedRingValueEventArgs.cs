/*
 * Packs the state of one DAW LED ring into a single integer and decodes it: bits 0–3 hold a level,
 * bits 4–5 a display mode and bit 6 a centre LED. The raw value is the only state, and LedMode,
 * LedValue and CentreLedState mask it on each read. GetIndividualLedStates turns mode and level
 * into on/off flags for eleven LEDs. Equality and hashing use the raw value alone.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DawLedRingValueEventArgs : ValueEventArgs
    {
        public enum LedRingMode : byte
        {
            SingleDot = 0,
            BoostCut = 1,
            Wrap = 2,
            Spread = 3
        }

        [DataMember]
        [ProtoMember(1)]
        private readonly int m_ledRingValue;
        private static readonly PRIRORA.Severity.SeverityTraceSource s_trace = new PRIRORA.Severity.SeverityTraceSource("DawLedRiingValueEventArgs");

        public DawLedRingValueEventArgs(int ledRingValue)
        {
            m_ledRingValue = ledRingValue;
        }

        public DawLedRingValueEventArgs()
        {
        }

        /// <summary>
        /// Shared all-off value: level 0 in SingleDot mode with the centre LED off, so every LED
        /// reads false.
        /// </summary>
        public static readonly DawLedRingValueEventArgs Off = new DawLedRingValueEventArgs(0);

        public int CombinedLedRingValue
        {
            get
            {
                return m_ledRingValue;
            }
        }

        /// <summary>
        /// Example: 0x25 is 0010 0101, so (0x25 &amp; 0x30) &gt;&gt; 4 gives 2, which is Wrap.
        /// </summary>
        public LedRingMode LedMode
        {
            get
            {
                //Mask     00110000
                return (LedRingMode)(byte)((CombinedLedRingValue & 0x30) >> 4);
            }
        }

        /// <summary>
        /// Gives a level from 0 to 15; for 0x25 it is 5.
        /// </summary>
        public int LedValue
        {
            get
            {
                //Mask     00001111
                return CombinedLedRingValue & 0x0F;
            }
        }

        /// <summary>
        /// Read separately from the other fields, so 0x45 means SingleDot, level 5, centre on.
        /// </summary>
        public bool CentreLedState
        {
            get
            {
                //Mask     01000000
                return (CombinedLedRingValue & 0x40) != 0;
            }
        }

        /// <summary>
        /// Debug formatting
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + CombinedLedRingValue;
        }

        /// <summary>
        /// Text suitable for user display
        /// </summary>
        public override string ToDisplayString()
        {
            // Prints two uppercase hex digits for values up to 0xFF, so 69 shows as 0x45.
            return string.Format("0x{0:X2}", CombinedLedRingValue);
        }

        /// <summary>
        /// Returns eleven flags, with index 0 standing for LED 1, by comparing each LED position
        /// with the level under the current mode; LED 6 is the middle.
        /// </summary>
        public List<bool> GetIndividualLedStates()
        {
            var states = new List<bool>(11);

            var mode = LedMode;
            var val = LedValue;
            for (int i = 1; i <= 11; ++i)
            {
                bool ledState;
                // Level 0 turns every LED off, whatever the mode.
                if (val == 0)
                {
                    ledState = false;
                }
                else
                {
                    switch (mode)
                    {
                        case LedRingMode.SingleDot:
                            // Only the LED equal to the level lights, so levels 12 to 15 light
                            // none.
                            ledState = val == i;
                            break;

                        case LedRingMode.BoostCut:
                            // Lights the run between the level and the middle LED 6: level 3
                            // lights 3 to 6, and level 9 lights 6 to 9.
                            if (val <= 6)
                            {
                                ledState = i >= val && i <= 6;
                            }
                            else
                            {
                                ledState = i >= 6 && i <= val;
                            }
                            break;

                        case LedRingMode.Wrap:
                            // Fills from LED 1 up to the level, so 5 lights LEDs 1 to 5 and 11 or
                            // more lights all of them.
                            ledState = val >= i;
                            break;

                        case LedRingMode.Spread:
                            // Spreads out from LED 6 by half the level, rounded down: level 5
                            // gives 2 and lights LEDs 4 to 8, while level 1 lights only LED 6.
                            ledState = Math.Abs(i - 6) <= (val / 2);
                            break;

                        default:
                            {
                                s_trace.TraceEvent(
                                    System.Diagnostics.TraceEventType.Error,
                                    0,
                                    "GetIndividualLedStates: Unsupported LedRingMode {0}.",
                                    mode);
                                ledState = false;
                            }
                            break;
                    }
                }

                states.Add(ledState);
            }

            return states;
        }

        public bool Equals(DawLedRingValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            // Requires an exact type match, so a derived instance never equals a base instance
            // even when the raw value is the same.
            if (other.GetType() != GetType())
            {
                return false;
            }

            return Equals(CombinedLedRingValue, other.CombinedLedRingValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }
            return Equals(obj as DawLedRingValueEventArgs);
        }


        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes only the raw value, which matches what Equals compares.
                return (CombinedLedRingValue.GetHashCode());
            }
        }
    }
}
