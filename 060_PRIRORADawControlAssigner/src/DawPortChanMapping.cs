using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner
{
    /// <summary>
    /// Static calculations for mapping between port and channel as used with DAWs, and regularity values.
    /// </summary>
    public static class DawPortChanMapping
    {
        /// <summary>
        /// Port 1 from DawControlMidiPort1 is the base of every port number computed here.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawPortChanMapping");

        //
        // Implemented supported DAW controls
        //
        private static readonly HashSet<AssignerRegularity> s_supportedDawControlConsoleRegularities = new HashSet<AssignerRegularity>
        {
            AssignerRegularity.JogDawControlMidiPorts,
            AssignerRegularity.DawControlMidiPort1,
        };

        /// <summary>
        /// Tests if the regularity passed is supported by the existing DAW control implementation.
        /// </summary>
        /// <param name="regularity">Regular to check.</param>
        /// <returns>true if is supported.</returns>
        public static bool IsSupportedDawControlConsoleRegularity(this AssignerRegularity regularity)
        {
            return s_supportedDawControlConsoleRegularities.Contains(regularity);
        }

        /// <summary>
        /// Gets the number of regulars expected on a given port number, depending on the regularity.
        /// </summary>
        /// <param name="regularity">Regularity to check.</param>
        /// <returns>Number of regulars per port.</returns>
        public static int GetRegularsPerPort(AssignerRegularity regularity)
        {
            switch (regularity)
            {
                case AssignerRegularity.JogDawControlMidiPorts:
                    // Jog regulars are spread across ports in groups of NumPortChannels, one per
                    // channel on each port.
                    return DawProtocolHandler.NumPortChannels;
                case AssignerRegularity.DawControlMidiPort1:
                    return 1;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0, "GetRegularsPerPort called with non-DAW regularity {0}", regularity);
                    PriroraAssert.Assert(false);
                    // Unsupported regularities map one regular per port, so the division below
                    // never sees zero.
                    return 1;
            }

        }

        /// <summary>
        /// Convert from regularity/regular to a MIDI port number.
        /// </summary>
        /// <param name="regularity">Regularity of the mapping.</param>
        /// <param name="regular">Regular in the mapping.</param>
        /// <returns>1-based MIDI port number (between 1 and 8).</returns>
        public static int GetPortNum(AssignerRegularity regularity, int regular)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);
            // For jog with eight channels per port and regularity minimum 0, regular 19 gives port
            // 19 / 8 + 1 = 3.
            int portNum = (regular - AssignerRegularityHelper.Min(regularity)) / regularsPerPort + AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1);
            if (portNum < AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1) || portNum > AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetPortNum calculated invalid port number {0} from regularity {1}, regular {2}.", portNum, regularity, regular);
                // An out-of-range result falls back to the first port instead of being returned,
                // after tracing.
                portNum = AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1);
                PriroraAssert.Assert(false);
            }
            return portNum;
        }

        /// <summary>
        /// The MIDI port of a DAW channel: the channels of the DAW control ports (JogDawControlMidiPorts) run on across
        /// the ports, NumPortChannels on each (026's DAW strip function panel pages show the port of their channel).
        /// </summary>
        /// <param name="dawChannel">The DAW channel.</param>
        /// <returns>1-based MIDI port number (between 1 and 8).</returns>
        public static int PortForDawChan(int dawChannel)
        {
            return GetPortNum(AssignerRegularity.JogDawControlMidiPorts, dawChannel);
        }

        /// <summary>
        /// Convert from regularity/regular to the port channel
        /// </summary>
        /// <param name="regularity">Regularity of the mapping.</param>
        /// <param name="regular">Regular in the mapping.</param>
        /// <returns>0-based port channel number (currently only 0-7).</returns>
        public static int GetPortChannel(AssignerRegularity regularity, int regular)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);
            // Same example: regular 19 gives channel 19 % 8 = 3. A regular below the minimum gives
            // a negative remainder, which the check below catches.
            int portChannel = (regular - AssignerRegularityHelper.Min(regularity)) % regularsPerPort;
            if (portChannel < 0 || portChannel >= regularsPerPort)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetPortChannel calculated invalid portChannel {0} from regularity {1}, regular {2}.", portChannel, regularity, regular);
                portChannel = 0;
                PriroraAssert.Assert(false);
            }
            return portChannel;
        }

        /// <summary>
        /// Convert from PortNumber/PortChannel to a regularity number.
        /// </summary>
        /// <param name="regularity">Regularity of the mapping.</param>
        /// <param name="portNum">1-based MIDI port number (between 1 and 8).</param>
        /// <param name="portChannel">0-based port channel number (currently only 0-7).</param>
        /// <returns></returns>
        public static int GetRegular(AssignerRegularity regularity, int portNum, int portChannel)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);

            // Inverse of GetPortNum and GetPortChannel: port 3 channel 3 with eight channels per
            // port and minimum 0 gives (3 - 1) * 8 + 3 = 19.
            int regular = (portNum - AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1)) * regularsPerPort + portChannel + AssignerRegularityHelper.Min(regularity);
            if (regular < AssignerRegularityHelper.Min(regularity) || regular > AssignerRegularityHelper.Max(regularity))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetRegular calculated invalid regular {0} for {1} from port {2}, portChannel {3}.", regular, regularity, portNum, portChannel);
                regular = AssignerRegularityHelper.Min(regularity);
                PriroraAssert.Assert(false);
            }
            return regular;
        }

    }
}
