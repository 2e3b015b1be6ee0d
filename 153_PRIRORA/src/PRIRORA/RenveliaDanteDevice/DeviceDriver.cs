/*
 * Implements a serial Dante device driver whose text protocol wraps each command in "< ... >".
 * SendGetMessage and SendSetMessage build commands, frame them through BuildData and pass them to
 * SendData. Incoming text is split into commands by ProcessData, and each command goes through
 * ParseAndProcessMessage. That method turns a REP reply into a lookup key and hands its value to
 * the matching registered parameter. Connecting is allowed only while the Microphone feature is
 * licensed, and a licence change makes the base class check this again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.RenveliaDanteDevice
{
    public abstract class DeviceDriver : SerialDanteDeviceDriver
    {
        #region Fields

        /// <summary>
        /// The port starts at this value and can be changed later through the ConnectionPort
        /// setter.
        /// </summary>
        private static readonly int DefaultConnectionPort = 2202;

        private int connectionPort = DefaultConnectionPort;

        #endregion Fields

        #region Constructor

        protected DeviceDriver(IHostsDevices host, UInt16 indexOnHost) : base(host, indexOnHost)
        {
            // Licence changes raised by the shared registry run OnLicensedFeaturesChanged, which
            // lets the base class react to a change in IsConnectionAllowed.
            LicensedFeaturesProviderRegistry.Instance.LicensedFeaturesChanged += new EventHandler(OnLicensedFeaturesChanged);
        }

        #endregion Constructor

        #region Properties

        public override bool IsConnectionAllowed
        {
            get { return LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.Microphone); }
        }

        protected override string ConnectionAllowedDebugString
        {
            get
            {
                return string.Format("{0} (Licence Provider = {1})", IsConnectionAllowed, LicensedFeaturesProviderRegistry.Instance.IsProviderRegistered);
            }
        }

        protected override int ConnectionPort
        {
            get
            {
                return connectionPort;
            }
            set
            {
                connectionPort = value;
            }
        }

        #endregion Properties

        #region Methods

        private void OnLicensedFeaturesChanged(object sender, EventArgs e)
        {
            HandleConnectionAllowedChanged();
        }

	
		public override bool SendGetMessage(string parameterName)
		{
		    if (string.IsNullOrEmpty(parameterName))
		    {
		        return false;
		    }
		    // The name is upper-cased, so "gain" is sent as "< GET GAIN >".
		    string message ="GET " + parameterName.ToUpper();
		    string data;
		    BuildData(new[] {message}, out data);
		    SendData(data);
	  	    return true;
		}

		public override bool SendSetMessage(string parameterName, string value)
		{
		  	// An empty value is rejected as well, so a SET always carries a value.
		  	if (string.IsNullOrEmpty(parameterName) || string.IsNullOrEmpty(value))
            {
		   		return false;
		    }
		    string message = "SET " + parameterName.ToUpper() + " " +value.ToUpper();
		    string data;
		    BuildData(new[] {message}, out data);
		    SendData(data);
		    return true;
        }

		protected override bool ParseAndProcessMessage(string message)
        {
            string parameterName = null;
            string value = null;
            int? channelOne = null;
            int? channelTwo = null;
					
            //convert string into list
            MatchCollection messageSplitter = Regex.Matches(message, @"[^\s{}]+|\{.*\}");

            if (messageSplitter.Count > 0 && messageSplitter[0].Value.Equals("REP"))
            {
                if (messageSplitter.Count < 3)
                {
                    return false;
                }
				
                // Assign value to value
                value = messageSplitter[messageSplitter.Count - 1].Value;
                
                if (messageSplitter.Count == 3)
				{
					parameterName = messageSplitter[1].Value;
				}
				else
				{
					// int.Parse throws if the token after REP is not a number.
					channelOne = int.Parse(messageSplitter[1].Value);
					parameterName = messageSplitter[2].Value;
					if (messageSplitter.Count == 5)
					{
						channelTwo = int.Parse(messageSplitter[3].Value);
					}
				}
				// The key is built as channel, name, channel. For example, "REP 3 GAIN 7 -5" gives
				// "3 GAIN 7". A null channel adds nothing, but the space after the name is still
				// added, so "REP GAIN 5" gives "GAIN ".
				var lookupStringBuilder = new StringBuilder();

				if (channelOne.HasValue) lookupStringBuilder.Append(channelOne);
				if (lookupStringBuilder.Length > 0) lookupStringBuilder.Append(" ");
				lookupStringBuilder.Append(parameterName);
				if (lookupStringBuilder.Length > 0) lookupStringBuilder.Append(" ");
				lookupStringBuilder.Append(channelTwo);

                DeviceParameter parameter;
                if (TryGetRegisteredParameterForName(lookupStringBuilder.ToString(), out parameter))
                {
                    parameter.ProcessNativeValue(value);
                }
                // Any REP reply that parses counts as handled, even if no parameter matches its
                // key.
                return true;
			}
			return false;
        }

        protected override bool BuildData(IEnumerable<string> messages, out string data)
        {
            var builder = new StringBuilder();
            // Null messages are skipped, and each remaining message is wrapped as "< message >"
            // with no separator between them.
            messages.WhereNotNull().ForEach(message => builder.Append("< " + message + " >"));
            data = builder.ToString();
            return true;
        }

        protected override bool ProcessData(string dataToParse, out string[] messages)
        {
            // Only text between "< " and " >" that contains no angle brackets becomes a message.
            // Any other text is dropped.
            var groups = Regex.Matches(dataToParse, @"< ([^<>]*) >");
            messages = groups.OfType<Match>().Select(match => match.Groups.Count < 2 ? null : match.Groups[1].Value).WhereNotNull().ToArray();
            return true;
        }

        protected abstract StringDeviceParameter GetConnectionAddressParameter();

        protected abstract BoolDeviceParameter GetConnectionStatusParameter();

        #endregion Methods
    }

 }
