/*
 * Defines the keys and the value types used for system-health requests, together with protobuf-net
 * contracts so the values can be serialized. SysHealthDataType is the abstract base, and its
 * ProtoInclude tags let a stored or sent value be read back as the right subclass. Each value
 * class has a parameterless constructor with a default value and a constructor that takes the real
 * value, and every property has a private setter. Array-holding classes expose their contents
 * through read-only wrappers, and each class overrides ToString for logging and for the cache
 * console command.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using ProtoBuf;

namespace PRIRORA.SystemHealthMonitor
{
    /// <summary>
    /// Every member names one piece of health information; DataCache keys its sources, values and
    /// expiry times by these members.
    /// </summary>
    public enum SysHealthInfoType
    {
        MainFppPsuAStatus,
        MainFppPsuBStatus,

        MainDspMainPsu,
        MainDspBackupPsu,

        BackupDspMainPsu,
        BackupDspBackupPsu,

        MainFppCpuTemperature,
        MainFppStorageUsage,

        DanteNicPrimary,
        DanteNicSecondary,

        ConnectivityNic,

        OcpNicPrimary,
        OcpNicSecondary,

        StudioIntegrationNic,

        NetworkIOStatus,

        MeterBridgeCpuTemperature,
        MeterBridgeStorageUsage,

        Member1CpuTemperature,
        Member1StorageUsage,

        Member1MeterBridgeCpuTemperature,
        Member1MeterBridgeStorageUsage,

        Member2CpuTemperature,
        Member2StorageUsage,

        Member2MeterBridgeCpuTemperature,
        Member2MeterBridgeStorageUsage,

        Remote1CpuTemperature,
        Remote1StorageUsage,

        Remote2CpuTemperature,
        Remote2StorageUsage
    }

    /// <summary>
    /// Numbering starts at 1, so Unknown is 1, Good 2 and Bad 3, and the default value 0 is not a
    /// named member.
    /// </summary>
    public enum SysHealthStatus
    {
        Unknown = 1,
        Good,
        Bad
    }

    /// <summary>
    /// The tag numbers 1 to 7 identify the subclass in serialized data, so changing or reusing a
    /// tag stops existing data from reading back as the same type.
    /// </summary>
    [ProtoContract]
    [ProtoInclude( 1, typeof( SysHealthFloatData ) )]
    [ProtoInclude( 2, typeof( SysHealthFloatArrayData ) )]
    [ProtoInclude( 3, typeof( SysHealthIntData ) )]
    [ProtoInclude( 4, typeof( SysHealthStringData ) )]
    [ProtoInclude( 5, typeof( SysHealthErrorData ) )]
    [ProtoInclude( 6, typeof( SysHealthNetworkIoDevicesData ) )]
    [ProtoInclude( 7, typeof( SysHealthStatusData ) )]
    public abstract class SysHealthDataType
    {
        protected SysHealthDataType()
        {
        }
    }


    [ProtoContract]
    public class SysHealthFloatArrayData : SysHealthDataType
    {
        [ProtoMember( 1 )]
        private float[] m_floatArray;

        /// <summary>
        /// Starts from an empty array rather than null so the read-only property and ToString work
        /// on a default instance.
        /// </summary>
        public SysHealthFloatArrayData()
        {
            m_floatArray = Array.Empty<float>();
        }

        /// <summary>
        /// The caller's array is stored by reference, so later changes to it show through
        /// ReadonlyFloatArray; a null array makes that property throw when read.
        /// </summary>
        public SysHealthFloatArrayData( float[] floatArray )
        {
            m_floatArray = floatArray;
        }

        /// <summary>
        /// ReadOnlyCollection wraps the array without copying it, and a new wrapper is built on
        /// every read.
        /// </summary>
        public ReadOnlyCollection<float> ReadonlyFloatArray
        {
            get { return new ReadOnlyCollection< float >( m_floatArray ); }
        }

        public override string ToString()
        {
            return string.Format( "PriroraFloatArrayData has {0} entries", ReadonlyFloatArray.Count );
        }
    }

    [ProtoContract]
    public class SysHealthFloatData : SysHealthDataType
    {
        public SysHealthFloatData()
        {
            FloatValue = 0.0f;
        }

        public SysHealthFloatData( float intValue )
        {
            FloatValue = intValue;
        }

        [ProtoMember( 1 )]
        public float FloatValue { get; private set; }

        public override string ToString()
        {
            return string.Format( "PriroraFloatData was {0}", FloatValue );
        }
    }

    [ProtoContract]
    public class SysHealthIntData : SysHealthDataType
    {
        public SysHealthIntData()
        {
            IntValue = 0;
        }

        public SysHealthIntData( int intValue )
        {
            IntValue = intValue;
        }

        [ProtoMember( 1 )]
        public int IntValue { get; private set; }

        public override string ToString()
        {
            return string.Format( "PriroraIntData was {0}", IntValue );
        }
    }

    [ProtoContract]
    public class SysHealthNetworkIoDevice
    {
        /// <summary>
        /// Shared instance holding the default values: index 0, an empty name and all four statuses
        /// Unknown.
        /// </summary>
        public static readonly SysHealthNetworkIoDevice Empty = new SysHealthNetworkIoDevice();

        public SysHealthNetworkIoDevice()
        {
            Index         = 0;
            DeviceName = string.Empty;
            PsuStatusA    = SysHealthStatus.Unknown;
            PsuStatusB   = SysHealthStatus.Unknown;
            NetworkStatusA   = SysHealthStatus.Unknown;
            NetworkStatusB  = SysHealthStatus.Unknown;
        }

        /// <summary>
        /// The A and B arguments are kept in separate properties for the two supplies and the two
        /// network links.
        /// </summary>
        public SysHealthNetworkIoDevice( int index, string deviceName, SysHealthStatus psuStatusA, SysHealthStatus psuStatusB, SysHealthStatus networkStatusA , SysHealthStatus networkStatusB)
        {
            Index      = index;
            DeviceName = deviceName;
            PsuStatusA = psuStatusA;
            PsuStatusB = psuStatusB;
            NetworkStatusA = networkStatusA;
            NetworkStatusB = networkStatusB;
        }

        [ProtoMember( 1 )]
        public int Index { get; private set; }

        [ProtoMember( 2 )]
        public string DeviceName { get; private set; }

        [ProtoMember( 3 )]
        public SysHealthStatus PsuStatusA { get; private set; }

        [ProtoMember( 4 )]
        public SysHealthStatus PsuStatusB { get; private set; }

        [ProtoMember( 5 )]
        public SysHealthStatus NetworkStatusA { get; private set; }

        [ProtoMember( 6 )]
        public SysHealthStatus NetworkStatusB { get; private set; }
    }

    [ProtoContract]
    public class SysHealthNetworkIoDevicesData : SysHealthDataType
    {
        [ProtoMember( 1 )]
        private SysHealthNetworkIoDevice[] m_networkIoDevicesArray;

        public SysHealthNetworkIoDevicesData()
        {
            m_networkIoDevicesArray = Array.Empty<SysHealthNetworkIoDevice>();
        }

        /// <summary>
        /// The array is stored by reference, not copied, so the caller should not change it
        /// afterwards.
        /// </summary>
        public SysHealthNetworkIoDevicesData( SysHealthNetworkIoDevice[] devicesArray )
        {
            m_networkIoDevicesArray = devicesArray;
        }

        public ReadOnlyCollection<SysHealthNetworkIoDevice> ReadonlyNetworkIoDevicesArray
        {
            get { return new ReadOnlyCollection< SysHealthNetworkIoDevice >( m_networkIoDevicesArray ); }
        }

        /// <summary>
        /// Builds a table with one header line and one row per device; the name column is as wide
        /// as the longest device name, and the remaining columns are right-aligned at fixed widths
        /// of 5, 10, 10, 14 and 14. For example, the names "A" and "Rack12" give a width of 6, so
        /// "A" is padded to "A     ".
        /// </summary>
        public override string ToString()
        {
            var sb           = new StringBuilder();
            int entriesCount = ReadonlyNetworkIoDevicesArray.Count;
            sb.AppendLine( string.Format( "SysHealthNetworkIoDevicesData has {0} entries", entriesCount ) );
            if( entriesCount > 0 )
            {
                // Every device needs a non-null DeviceName here, since Length is read from each
                // one to find the widest name.
                int nameLen = ReadonlyNetworkIoDevicesArray.Max( device => device.DeviceName.Length );
                string nameColumn = "DeviceName".PadRight( nameLen );
                sb.AppendLine( "|Index|" + nameColumn + "|PsuStatusA|PsuStatusB|NetworkStatusA|NetworkStatusB|" );
                foreach( SysHealthNetworkIoDevice device in ReadonlyNetworkIoDevicesArray )
                {
                    sb.AppendLine( string.Format( "|{0,5}|{1}|{2,10}|{3,10}|{4,14}|{5,14}|", device.Index, device.DeviceName.PadRight( nameLen ), device.PsuStatusA, device.PsuStatusB, device.NetworkStatusA, device.NetworkStatusB ) );
                }
            }

            return sb.ToString();
        }
    }

    [ProtoContract]
    public class SysHealthStatusData : SysHealthDataType
    {
        /// <summary>
        /// Shared instances for the three statuses; because Status has a private setter, callers
        /// can reuse them instead of creating new objects.
        /// </summary>
        public static readonly SysHealthStatusData Unknown = new SysHealthStatusData( SysHealthStatus.Unknown );
        public static readonly SysHealthStatusData Good    = new SysHealthStatusData( SysHealthStatus.Good );
        public static readonly SysHealthStatusData Bad     = new SysHealthStatusData( SysHealthStatus.Bad );

        public SysHealthStatusData()
        {
            Status = SysHealthStatus.Unknown;
        }

        public SysHealthStatusData( SysHealthStatus statusValue )
        {
            Status = statusValue;
        }

        [ProtoMember( 1 )]
        public SysHealthStatus Status { get; private set; }

        public override string ToString()
        {
            return string.Format( "SysHealthStatusData was {0}", Status );
        }
    }

    [ProtoContract]
    public class SysHealthStringData : SysHealthDataType
    {
        public SysHealthStringData()
        {
            StringValue = string.Empty;
        }

        public SysHealthStringData( string stringValue )
        {
            StringValue = stringValue;
        }

        [ProtoMember( 1 )]
        public string StringValue { get; private set; }

        public override string ToString()
        {
            return "PriroraStringData was " + StringValue;
        }
    }

    /// <summary>
    /// Carries a failure message in place of a value; DataCache logs this type separately when it
    /// is cached, then caches it like any other value.
    /// </summary>
    [ProtoContract]
    public class SysHealthErrorData : SysHealthDataType
    {
        public SysHealthErrorData()
        {
            ErrorString = string.Empty;
        }

        public SysHealthErrorData( string errorMessage )
        {
            ErrorString = errorMessage;
        }

        [ProtoMember( 1 )]
        public string ErrorString { get; private set; }

        public override string ToString()
        {
            return "SysHealthErrorData: " + ErrorString;
        }
    }
}
