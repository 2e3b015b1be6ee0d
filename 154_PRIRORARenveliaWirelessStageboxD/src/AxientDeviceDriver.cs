/*
 * Adds the connection parameters and meter-data handling shared by the Axient-based drivers on top
 * of the wireless stagebox DeviceDriver. BuildDeviceParameters creates the address and status
 * parameters. AttachDeviceParameters then attaches them, and the two Get overrides hand them back
 * to the base class. When a connection comes up, the driver asks the device for meter data.
 * ParseAndProcessMessage splits each incoming SAMPLE line into named values and hands them to the
 * matching audio input channel; any other line goes to the base parser.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Timers;

using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.RenveliaDanteDevice;
using PRIRORA.RenveliaWirelessStagebox.Driver.Construction;
using PRIRORA.RenveliaWirelessStagebox.Driver.Parameters;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;

    namespace PRIRORA.RenveliaWirelessStagebox.Driver
    {
    public abstract class AxientDeviceDriver
        : DeviceDriver
    {
        /// <summary>
        /// Created in BuildDeviceParameters; until then it is null, and
        /// GetConnectionAddressParameter returns null.
        /// </summary>
        private StringDeviceParameter connectionAddressParameter;
        private BoolDeviceParameter connectionStatusParameter;


        /// <summary>
        /// Holds the parameters built here; AttachDeviceParameters skips null entries in it.
        /// </summary>
        protected List<DeviceParameter> m_parameters;


        protected AxientDeviceDriver( IHostsDevices host, ushort indexOnHost )
            : base(host, indexOnHost) {}


        #region DeviceDriver overrides

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new AxientAudioDeviceIOBuilder(this);
        }

        protected override void BuildDeviceParameters()
        {
            var parameters = new List<DeviceParameter>();
            
            connectionAddressParameter = new StringDeviceParameter(
                this.BuildDeviceParameterContext("ConnectionAddress"));
            parameters.Add(connectionAddressParameter);

            // Built as a switch starting at false, so the status reads as not connected until
            // HandleConnectionStateChanged sets it.
            connectionStatusParameter = new SwitchDeviceParameter(
                this.BuildDeviceParameterContext("ConnectionStatus"), false);
            parameters.Add(connectionStatusParameter);
            
            m_parameters = parameters;

            // Called only after both parameters are in the list.
            m_parameters.ConfigureStatePropagationPolicy();

            // The DeviceDriver override reached here is empty.
            base.BuildDeviceParameters();
        }
        
        protected override void AttachDeviceParameters(Host netHost)
        {
            base.AttachDeviceParameters(netHost);

            foreach (DeviceParameter parameter in m_parameters.WhereNotNull())
            {
                AttachParameter(parameter);
            }
        }

        protected override StringDeviceParameter GetConnectionAddressParameter()
        {
            return this.connectionAddressParameter;
        }

        protected override BoolDeviceParameter GetConnectionStatusParameter()
        {
            return this.connectionStatusParameter;
        }
        
        /// <summary>
        /// Enables the metering data of the device.
        /// </summary>
        private void EnableMetering()
        {
            // Sent on every connect from HandleConnectionStateChanged; DisableMetering sends the
            // same key with 0.
            SendSetMessage("0 METER_RATE", "1000");
        }

        #endregion

        #region Message Structure "virtual" functions

        /// <summary>
        /// Disables the metering data of the device.
        /// </summary>
        private void DisableMetering()
        {
            // Disable metering data [!]
            SendSetMessage("0 METER_RATE", "0");
        }

        #endregion

        protected override void HandleConnectionStateChanged(bool isConnected)
        {
            if (isConnected)
            {
                // Metering is requested before the base handler runs, so this message goes out
                // before the status parameter is updated.
                EnableMetering();
            }

            base.HandleConnectionStateChanged(isConnected);
        }
        
        protected override bool ParseAndProcessMessage(string message)
        {
            // The pattern gives each run of characters that are neither whitespace nor braces as
            // one token. A whole braced span, from the first '{' to the last '}' and including any
            // spaces, is also one token, so no token is ever empty.
            var args = new MeterMessageParser
            {
                driver = this,
                message = message,
                matches = Regex.Matches(
                    message,
                    @"[^\s{}]+|\{.*\}")
            };

            // Expected SAMPLE layout: token 1 is the 1-based channel and token 2 is not read.
            // Tokens 3 to 6 are quality, audio LEDs, audio peak and audio RMS, and antenna groups
            // start at token 7.
            if (args.matches.Count > 0 && args.matches[0].Value.Equals("SAMPLE"))
            {
                bool res = true;
                args.values = new Dictionary<string, string>();
                Func<int, string, bool> GetValueFromMatchCollection = args.TryAddValue;

                ushort channel;
                // A missing or non-numeric channel, or one above 65535, rejects the line before
                // any value is read.
                if (args.matches.Count <= 1 || !ushort.TryParse(args.matches[1].Value, out channel))
                {
                    Trace.TraceEvent(TraceEventType.Error, 0,
                                     "ParseAndProcessMessage: Malformed metering message [" + args.message + "]");
                    return false;
                }

                // Each missing token logs an error and clears res, but parsing goes on, so every
                // missing key gets logged.
                res &= GetValueFromMatchCollection(3, "quality");
                res &= GetValueFromMatchCollection(4, "audioLeds");
                res &= GetValueFromMatchCollection(5, "audioPeak");
                res &= GetValueFromMatchCollection(6, "audioRms");
                int count = 0;
                int i = 7;
                // Each group is one antenna status token followed by two tokens (LEDs, then
                // status) per character of it. Example: if token 7 is "XY", antennaStatusF1 =
                // token 7, rfLedsF1_1 = token 8, rfStatusF1_1 = token 9, rfLedsF1_2 = token 10 and
                // rfStatusF1_2 = token 11. Then i moves to 7 + 1 + 4 = 12 for group F2. Tokens are
                // never empty, so i grows by at least 3 each pass and the loop ends.
                while (i < args.matches.Count)
                {
                    string antennaStatus = args.matches[i].Value;
                    args.values.Add("antennaStatusF" + (count + 1), antennaStatus);
                    
                    // The next entries hold the led and status of each antenna
                    for (ushort j = 0; j < antennaStatus.Length; j++)
                    {
                        res &= GetValueFromMatchCollection(i + 2*j + 1, string.Format("rfLedsF{0}_{1}", count + 1, j + 1));
                        res &= GetValueFromMatchCollection(i + 2*j + 2, string.Format("rfStatusF{0}_{1}", count + 1, j + 1));
                    }

                    count++;
                    i += 1 + 2*antennaStatus.Length;
                }

                // Values are applied only when every expected token was present; a short line
                // updates nothing and returns false.
                if (res)
                {
                    // Update local state with new info
                    var input = GetDeviceIOCollection(SubHostId.Audio).GetInput((ushort)(channel - 1));
                    if (input != null)
                    {
                        var inputDriver = input as AxientAudioInputChannelDriver;
                        inputDriver?.UpdateFromMeterData(args.values);
                    }
                }

                
                return res;
            }
            // Lines whose first token is not SAMPLE, including lines with no tokens at all, go to
            // the base parser unchanged.
            return base.ParseAndProcessMessage(args.message);
        }

        /// <summary>
        /// Bundles the tokens, the driver (for its Trace source) and the raw line (for error text),
        /// so TryAddValue can fill values.
        /// </summary>
        private sealed class MeterMessageParser
        {
            public MatchCollection matches;
            public AxientDeviceDriver driver;
            public string message;
            public Dictionary<string, string> values;

            /// <summary>
            /// Adds the token at index under key and returns true. If the line has too few tokens,
            /// it logs an error naming the index, key and line and returns false. Keys built by
            /// ParseAndProcessMessage are distinct within a line, so Add never meets a duplicate.
            /// </summary>
            internal bool TryAddValue(int index, string key)
            {
                if (this.matches.Count > index)
                {
                    values.Add(key, this.matches[index].Value);
                    return true;
                }
				else
				{
                    this.driver.Trace.TraceEvent(TraceEventType.Error, 0,
                        string.Format("ParseAndProcessMessage: Invalid index ({0}) for key ('{1}') in metering message [{2}]",
                            index, key, message));
                    return false;
                }
            }
        }
    }
}
