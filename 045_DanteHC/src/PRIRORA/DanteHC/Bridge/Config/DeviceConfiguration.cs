using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using PRIRORA.DualDomainRouting;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteHC.Bridge.Config
{
    /// <summary>
    /// The location the device resides in.
    /// </summary>
    public enum Location
    {
        /// <summary>
        /// The value sets both the device type reported to the console and its place in the mapping
        /// from location to type.
        /// </summary>
        Local,
        Remote
    }

    /// <summary>
    /// Extension methods to <see cref="Location"/>.
    /// </summary>
    public static class LocationExtensions
    {
        /// <summary>
        /// Retrieve the <see cref="BlacklightDeviceType"/> associated with a <see cref="Location"/>.
        /// </summary>
        public static NetworkTypes.IODevice.BlacklightDeviceType ToBlacklightDeviceType(this Location location, bool hasSrc)
        {
            // There are four types in all, from two locations times the SRC flag.
            switch(location)
            {
                case Location.Local:
                    return hasSrc ? NetworkTypes.IODevice.BlacklightDeviceType.DanteSrcOnboard : NetworkTypes.IODevice.BlacklightDeviceType.DanteOnboard;
                case Location.Remote:
                    return hasSrc ? NetworkTypes.IODevice.BlacklightDeviceType.DanteSrcInternal : NetworkTypes.IODevice.BlacklightDeviceType.DanteInternal;
                default:
                    // Reached only when a value cast from outside the enum is passed in.
                    throw new ArgumentOutOfRangeException("location");
            }
        }
    }

    /// <summary>
    /// A Dante HC device configuration contains information necessary to configure a dante based DanteHC device.
    /// </summary>
    [DataContract]
    public sealed class DeviceConfiguration : ISpecifiesDualDomainDevice
    {
		/// <summary>
		/// Leaves every member at its default: the port number passed in is not stored, and
		/// DeviceName and both channel configurations stay null.
		/// </summary>
		private DeviceConfiguration(int blacklightPortNumber)
		{
            
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="blacklightPortNumber">Blacklight port that this device occupies.</param>
        /// <param name="deviceName">The name of the device this configuration pertains to.</param>
        /// <param name="location">The location where this device is located.</param>
        /// <param name="hasSrc">Determines if the device has an SRC.</param>
        /// <param name="dualDomainInputs">The dual domain channel suite for this device.</param>
        /// <param name="dualDomainOutputs">The dual domain output channel suite for this device.</param>
        public DeviceConfiguration(int blacklightPortNumber, string deviceName, Location location, DualDomainChannelsConfiguration dualDomainInputs, DualDomainChannelsConfiguration dualDomainOutputs, bool hasSrc = false)
        {
            // A name is required because devices are also looked up by name in
            // GetConfigurationOfDevice.
            PriroraAssert.Assert(!String.IsNullOrEmpty(deviceName));
            PriroraAssert.Assert(dualDomainInputs != null, "dualDomainInputs is null");
            PriroraAssert.Assert(dualDomainOutputs != null, "dualDomainOutputs is null");

            BlacklightPortNumber = blacklightPortNumber;
            DeviceName = deviceName;

            Location = location;
            DualDomainChannels = dualDomainInputs;
            DualDomainOutputs = dualDomainOutputs;
            HasSrc = hasSrc;
        }

		/// <summary>
		/// The result has port 0 and null channel configurations, because the argument is ignored.
		/// </summary>
		internal static DeviceConfiguration CreateEmpty(int blacklightPortNumber)
		{
			return new DeviceConfiguration(blacklightPortNumber);
		}

        #region Properties

        /// <summary>
        /// Which Blacklight port this device occupies.
        /// </summary>
        /// <remarks>
        /// Note: TDM port number may not be unique when mapping <see cref="ISpecifiesDualDomainDevice" />s to Blacklight device slots as
        /// they is capable of specifying both an input and output. So, in the case where there is a device with both inputs and outputs
        /// all inputs are on port X+1 and all outputs are on port X+2. So where port X occupied, X+1 and X+2 are also occupied.
        /// </remarks>
        [DataMember]
        public int BlacklightPortNumber { get; private set; }
        /// <summary>
        /// On load the serializer sets these members directly and skips the public constructor, so
        /// its checks do not run for data read from the file.
        /// </summary>
        [DataMember]
        public string DeviceName { get; private set; }
        [DataMember]
        public Location Location { get; private set; }
        /// <summary>
        /// Optional, so older files that lack it still load, with HasSrc set to false.
        /// </summary>
        [DataMember(IsRequired=false)]
        public bool HasSrc { get; private set; }
        [DataMember]
        public DualDomainChannelsConfiguration DualDomainChannels { get; private set; }

        /// <summary>
        /// May be missing in older files; OnDeserialized fills it in.
        /// </summary>
        [DataMember]
        public DualDomainChannelsConfiguration DualDomainOutputs { get; private set; }
        #endregion       

        /// <summary>
        /// Convenience property to satisfy interface 'implementation' as property and not explicit interface member.
        /// </summary>
        int ISpecifiesDualDomainDevice.TdmPortNumber
        {
            // The configured port is reported unchanged as the TDM port.
            get
            {
                // Dante HC device occupies a single TDM port
                return BlacklightPortNumber;
            }
        }

        /// <summary>
        /// Convenience property to satisfy interface 'implementation' as property and not explicit interface member.
        /// </summary>
        ISpecifiesDualDomainChannelsConfiguration ISpecifiesDualDomainDevice.DualDomainChannelsInputConfiguration
        {
            get
            {
                return DualDomainChannels;
            }
        }

        /// <summary>
        /// Convenience property to satisfy interface 'implementation' as property and not explicit interface member.
        /// </summary>
        ISpecifiesDualDomainChannelsConfiguration ISpecifiesDualDomainDevice.DualDomainChannelsOutputConfiguration
        {
            get
            {
                return DualDomainOutputs;
            }
        }


        /// <summary>
        /// Called by the serializer after the device configuration has been deserialized.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // When the outputs are missing, they share the inputs object, so both have the same
            // count and offset.
            if (DualDomainOutputs == null)
            {
                // For previous configurations where device specific outputs configuration did not exist, just re-use the inputs config for outputs.
                DualDomainOutputs = DualDomainChannels;
            }
        }

        /// <summary>
        /// Writes one line per device; it is used by GlobalConfiguration.ToString.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            message.Append("Dante HC config ")
                .Append("[BL port ").Append(BlacklightPortNumber).Append("]")
                .Append("[device \"").Append(DeviceName).Append("\"]")
                .Append("[SRC: ").Append(HasSrc).Append("]")
                .Append("[").Append(Location).Append("]")
                .Append("[Inputs: ").Append(DualDomainChannels).Append("]")
                .Append("[Outputs: ").Append(DualDomainOutputs).Append("]")
                ;
            return message.ToString();
        }
    }
}
