using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NetworkDatabaseLib
{
    public static class NetworkComponentTypeHelper
    {
        /// <summary>
        /// The first declared name of the value: one name for a kind, whichever alias the caller used.
        /// </summary>
        public static string CanonicalName(NetworkComponentType networkComponentType)
        {
            FieldInfo field = typeof(NetworkComponentType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => (NetworkComponentType)f.GetValue(null) == networkComponentType);
            return field != null ? field.Name : networkComponentType.ToString();
        }

        /// <summary>The id under which the system start sequencer knows the program of that kind.</summary>
        public static string GetSystemStartSequencerId(this NetworkComponentType networkComponentType)
        {
            return CanonicalName(networkComponentType);
        }

        /// <summary>True when the id is the start sequencer id of one of the kinds.</summary>
        public static bool CheckSystemStartSequencerIdExists(string systemStartSequencerId)
        {
            return Enum.GetValues(typeof(NetworkComponentType)).Cast<NetworkComponentType>()
                .Any(type => type != NetworkComponentType.All && GetSystemStartSequencerId(type) == systemStartSequencerId);
        }

        /// <summary>The kinds that drive a meter bridge screen.</summary>
        public static IEnumerable<NetworkComponentType> GetMeterBridgeScreenNetworkComponentTypes()
        {
            return new[]
            {
                NetworkComponentType.HighMeterBridgeServer1,
                NetworkComponentType.HighMeterBridgeServer2,
                NetworkComponentType.HighMeterBridgeServer3,
            };
        }

        /// <summary>The device type of the same name, or the default one when there is none.</summary>
        public static ComponentType ToComponentType(NetworkComponentType networkComponentType)
        {
            return Enum.TryParse(CanonicalName(networkComponentType), out ComponentType componentType) ? componentType : default(ComponentType);
        }
    }
}
