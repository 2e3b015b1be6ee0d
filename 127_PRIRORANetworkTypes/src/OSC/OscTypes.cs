/*
 * Serialisable descriptions of OSC devices and their parameters, each marked for both
 * DataContractSerializer and protobuf-net so the same objects can travel through either.
 * OscDeviceData holds one device's connection details, enable flags and an array of
 * OscDeviceParameterData, and OscDevicesData wraps an array of devices. OscDeviceIpSettings is a
 * separate, string-typed view of the connection fields. The event-argument classes wrap these
 * payloads, and most constructors replace a null array with an empty one so consumers can iterate
 * without a null check.
 */
namespace PRIRORA.NetworkTypes.OSC
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OscDeviceData
    {
        /// <summary>
        /// Protobuf-net runs this parameterless constructor before reading, so a message with no
        /// parameters still yields an empty array; DataContractSerializer does not run
        /// constructors, so there the array stays null when the member is absent.
        /// </summary>
        public OscDeviceData() => ParameterData = Array.Empty<OscDeviceParameterData>();

        public OscDeviceData(
            string name,
            string ipAddress,
            int? incommingPort,
            int? hostRxPort,
            bool echoParametersToDevice,
            bool deviceEnabled,
            OscDeviceParameterData[] parameterData,
            OscDeviceType deviceType,
            int deviceIndex)
        {
            Name = name;
            IpAddress = ipAddress;
            IncommingPort = incommingPort;
            HostRxPort = hostRxPort;
            EchoParametersToDevice = echoParametersToDevice;
            ParameterData = parameterData ?? Array.Empty<OscDeviceParameterData>();
            DeviceType = deviceType;
            DeviceIndex = deviceIndex;
            DeviceEnabled = deviceEnabled;
        }

        /// <summary>
        /// Runs before member values are read in, so the true set here survives only when the
        /// incoming data has no value for EchoParametersToDevice; a stored value overwrites it.
        /// </summary>
        [OnDeserializing]
        internal void DeserialisingHandler(StreamingContext context)
        {
            // This is to ensure there is a default setting for derserializing
            // older patches before this setting was added.
            this.EchoParametersToDevice = true;
        }
        
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public string Name { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public string IpAddress { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public int? IncommingPort { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(4)]
        public int? HostRxPort { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(5)]
        public OscDeviceParameterData[] ParameterData { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(6)]
        public OscDeviceType DeviceType { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(7)]
        public int DeviceIndex { get; private set; }
        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it is false; otherwise false
        /// would be left out of the message as a default, and the deserialising handler's true
        /// would take its place on reading.
        /// </summary>
        [DataMember]
        [ProtoBuf.ProtoMember(8, IsRequired = true)]
        public bool EchoParametersToDevice { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(9)]
        public bool DeviceEnabled { get; private set; }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OscDeviceIpSettings
    {
        /// <summary>
        /// Ports are kept as the strings supplied, with no parsing or range check, and unlike
        /// OscDeviceData no null is replaced.
        /// </summary>
        public OscDeviceIpSettings(int deviceIndex, string name, OscDeviceType deviceType, string ipAddress, string incomingPort, string hostRxPort, bool deviceEnabled)
        {
            this.DeviceIndex = deviceIndex;
            this.Name = name;
            this.DeviceType = deviceType;
            this.IpAddress = ipAddress;
            this.IncomingPort = incomingPort;
            this.HostRxPort = hostRxPort;
            this.DeviceEnabled = deviceEnabled;
        }

        /// <summary>
        /// Leaves every property at its default, with Name, IpAddress and both ports null.
        /// </summary>
        public OscDeviceIpSettings()
        {
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public string Name { get; private set; }
        
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public string IpAddress { get; private set; }
        
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public string IncomingPort { get; private set; }
        
        [DataMember]
        [ProtoBuf.ProtoMember(4)]
        public string HostRxPort { get; private set; }
        
        [DataMember]
        [ProtoBuf.ProtoMember(5)]
        public OscDeviceType DeviceType { get; private set; }
        
        [DataMember]
        [ProtoBuf.ProtoMember(6)]
        public int DeviceIndex { get; private set; }
        
        [DataMember]
        [ProtoBuf.ProtoMember(7)]
        public bool DeviceEnabled { get; private set; }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OscDeviceParameterData
    {
        /// <summary>
        /// Id given to parameters created without an explicit id.
        /// </summary>
        private const int DefaultId = -1;

        /// <summary>
        /// One shared instance with empty label and address, ParameterType.None, float data, the
        /// colour enum's default value, and float.MinValue for both Min and Max, unlike the
        /// constructor's 0 defaults. Private setters keep callers from altering it.
        /// </summary>
        public static OscDeviceParameterData Default { get; } =
            new OscDeviceParameterData(
                string.Empty,
                string.Empty,
                ParameterType.None,
                OscDataType.FloatData,
                default(LedColourType),
                float.MinValue,
                float.MinValue);

        /// <summary>
        /// Min and Max default to 0 and are stored without checking that Min does not exceed Max.
        /// </summary>
        public OscDeviceParameterData(
            string label,
            string address,
            ParameterType parameterType,
            OscDataType dataType,
            LedColourType colour,
            float min = 0,
            float max = 0,
            int id = DefaultId)
        {
            Label = label;
            Address = address;
            Min = min;
            Max = max;
            ParameterType = parameterType;
            DataType = dataType;
            Colour = colour;
            Id = id;
        }

        /// <summary>
        /// Leaves Label and Address null and Id at 0, not DefaultId.
        /// </summary>
        public OscDeviceParameterData()
        {
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public string Label { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public string Address { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public float Min { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(4)]
        public float Max { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(5)]
        public int Id { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(6)]
        public ParameterType ParameterType { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(7)]
        public OscDataType DataType { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(8)]
        public LedColourType Colour { get; private set; }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OscDevicesData
    {
        public OscDevicesData() => OscDevices = Array.Empty<OscDeviceData>();

        public OscDevicesData(OscDeviceData[] oscDevices)
        {
            OscDevices = oscDevices ?? Array.Empty<OscDeviceData>();
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public OscDeviceData[] OscDevices { get; private set; }
    }

    public class OscDevicesDataEventArgs : EventArgs
    {
        public OscDevicesDataEventArgs(OscDevicesData oscDevicesData)
        {
            OscDevicesData = oscDevicesData;
        }

        public OscDevicesData OscDevicesData { get; }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OscDevicesIpSettingsValueEventArgs : ValueEventArgs
    {

        /// <summary>
        /// Keeps the list reference as given, null included; only the parameterless constructor
        /// creates an empty list.
        /// </summary>
        public OscDevicesIpSettingsValueEventArgs(System.Collections.Generic.List<OscDeviceIpSettings> deviceSettings)
        {
            this.DeviceSettings = deviceSettings;
        }

        public OscDevicesIpSettingsValueEventArgs()
        {
            this.DeviceSettings = new System.Collections.Generic.List<OscDeviceIpSettings>(0);
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public System.Collections.Generic.List<OscDeviceIpSettings> DeviceSettings { get; private set; }
    }

    /// <summary>
    /// Carries a single OscDeviceType through the generic enum argument base class.
    /// </summary>
    public class OscDeviceTypeValueEventArgs : EnumValueEventArgs<OscDeviceType>
    {
        public OscDeviceTypeValueEventArgs(OscDeviceType deviceType)
            : base(deviceType)
        {
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OscParameterValueEventArgs : ValueEventArgs
    {
        public OscParameterValueEventArgs(OscDeviceParameterData[] parameterData)
        {
            ParameterData = parameterData ?? Array.Empty<OscDeviceParameterData>();
        }

        public OscParameterValueEventArgs() => ParameterData = Array.Empty<OscDeviceParameterData>();

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public OscDeviceParameterData[] ParameterData { get; private set; }
    }
}
