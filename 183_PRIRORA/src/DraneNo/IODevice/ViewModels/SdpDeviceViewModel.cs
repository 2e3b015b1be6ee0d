using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Holds one announced SDP session. Every property is a string, so numeric values are stored
    /// already formatted for display.
    /// </summary>
    public class SdpDeviceViewModel : ContainerViewModel
    {
        #region Private Fields

        /// <summary>
        /// The sdp name.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// The sdp SessionInformation.
        /// </summary>
        private string sessionInformation = string.Empty;

        /// <summary>
        /// The SessionAddress of the sdp device.
        /// </summary>
        private string sessionAddress = string.Empty;

        /// <summary>
        /// The session Id of the sdp device.
        /// </summary>
        private string sessionId = string.Empty;

        /// <summary>
        /// The session number channels.
        /// </summary>
        private string sessionNumChannels = string.Empty;

        /// <summary>
        /// The session sample rate.
        /// </summary>
        private string sessionSampleRate = string.Empty;

        /// <summary>
        /// The session clock domain.
        /// </summary>
        private string sessionClockDomain = string.Empty;

        /// <summary>
        /// The primary destination address.
        /// </summary>
        private string primaryDestinationAddress = string.Empty;

        /// <summary>
        /// The secondary destination address.
        /// </summary>
        private string secondaryDestinationAddress = string.Empty;

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the sdp name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // Change is raised only on a real difference. A null value throws here, so callers
                // must pass empty strings instead of null.
                if (!value.Equals(name))
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the sdp SessionInformation.
        /// </summary>
        public string SessionInformation
        {
            get
            {
                return sessionInformation;
            }

            set
            {
                if (!value.Equals(sessionInformation))
                {
                    sessionInformation = value;
                    OnPropertyChanged("SessionInformation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SessionAddress of the sdp device.
        /// </summary>
        public string SessionAddress
        {
            get
            {
                return sessionAddress;
            }

            set
            {
                if (!value.Equals(sessionAddress))
                {
                    sessionAddress = value;
                    OnPropertyChanged("SessionAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the session Id of the sdp device.
        /// </summary>
        public string SessionId
        {
            get
            {
                return sessionId;
            }

            set
            {
                if (!value.Equals(sessionId))
                {
                    sessionId = value;
                    OnPropertyChanged("SessionId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the session number channels.
        /// </summary>
        public string SessionNumChannels
        {
            get
            {
                return sessionNumChannels;
            }

            set
            {
                if (!value.Equals(sessionNumChannels))
                {
                    sessionNumChannels = value;
                    OnPropertyChanged("SessionNumChannels");
                }
            }
        }

        /// <summary>
        /// Gets or sets the session sample rate.
        /// </summary>
        public string SessionSampleRate
        {
            get
            {
                return sessionSampleRate;
            }

            set
            {
                if (!value.Equals(sessionSampleRate))
                {
                    sessionSampleRate = value;
                    OnPropertyChanged("SessionSampleRate");
                }
            }
        }

        /// <summary>
        /// Gets or sets the session clock domain.
        /// </summary>
        public string SessionClockDomain
        {
            get
            {
                return sessionClockDomain;
            }

            set
            {
                if (!value.Equals(sessionClockDomain))
                {
                    sessionClockDomain = value;
                    OnPropertyChanged("SessionClockDomain");
                }
            }
        }

        /// <summary>
        /// Gets or sets the primary destination address.
        /// </summary>
        public string PrimaryDestinationAddress
        {
            get
            {
                return primaryDestinationAddress;
            }

            set
            {
                if (!value.Equals(primaryDestinationAddress))
                {
                    primaryDestinationAddress = value;
                    OnPropertyChanged("PrimaryDestinationAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the secondary destination address.
        /// </summary>
        public string SecondaryDestinationAddress
        {
            get
            {
                return secondaryDestinationAddress;
            }

            set
            {
                if (!value.Equals(secondaryDestinationAddress))
                {
                    secondaryDestinationAddress = value;
                    OnPropertyChanged("SecondaryDestinationAddress");
                }
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Updates the view model based on the sdp device information.
        /// </summary>
        /// <param name="sdpDeviceInformation">The sdp device information.</param>
        /// <returns>True if any changes have been made to the view model otherwise false</returns>
        public bool Update(SdpDeviceInformation sdpDeviceInformation)
        {
            // An unrecognised sample rate becomes an empty string, not a raw number, so it
            // compares equal to the initial empty value.
            var sampleRateString = SampleRateHelper.ConvertToSampleRate(sdpDeviceInformation.SessionSampleRate)?.ToDescription() ?? string.Empty;

            // The channel count is compared and stored as text, so both sides must use the same
            // formatting.
            var numChannelsString = sdpDeviceInformation.SessionNumChannels.ToString();

            // The change check runs before any assignment; done afterwards, every comparison would
            // match and always report false.
            var modified = !sdpDeviceInformation.Name.Equals(Name) || !sdpDeviceInformation.SessionInformation.Equals(SessionInformation)
                || !sdpDeviceInformation.SessionAddress.Equals(SessionAddress) || !sdpDeviceInformation.SessionId.Equals(SessionId)
                || !numChannelsString.Equals(SessionNumChannels) || !sampleRateString.Equals(SessionSampleRate)
                || !sdpDeviceInformation.SessionClockDomain.Equals(SessionClockDomain)
                || !sdpDeviceInformation.PrimaryDestinationAddress.Equals(PrimaryDestinationAddress)
                || !sdpDeviceInformation.SecondaryDestinationAddress.Equals(SecondaryDestinationAddress);

            // Each setter raises its own change notification only for fields that differ,
            // independently of the combined result.
            Name = sdpDeviceInformation.Name;
            SessionInformation = sdpDeviceInformation.SessionInformation;
            SessionAddress = sdpDeviceInformation.SessionAddress;
            SessionId = sdpDeviceInformation.SessionId;
            SessionNumChannels = numChannelsString;
            SessionSampleRate = sampleRateString;
            SessionClockDomain = sdpDeviceInformation.SessionClockDomain;
            PrimaryDestinationAddress = sdpDeviceInformation.PrimaryDestinationAddress;
            SecondaryDestinationAddress = sdpDeviceInformation.SecondaryDestinationAddress;

            return modified;
        }

        #endregion
    }
}
