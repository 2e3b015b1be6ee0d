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

        /// <summary>
        /// The programs' file names, from which the ids that the programs register with the start sequencer are made
        /// ("TempestBroadcast." and the name, as the audio server, control surface and effects menu give theirs).
        /// </summary>
        private static readonly Dictionary<NetworkComponentType, string> s_programNames = new Dictionary<NetworkComponentType, string>
        {
            { NetworkComponentType.AudioServer, "BroadcastAudioServer" },
            { NetworkComponentType.BroadcastFrontPanel, "BroadcastFrontPanel" },
            { NetworkComponentType.BroadcastControlSurface, "BroadcastControlSurface" },
            { NetworkComponentType.MeterDataManagerService, "BroadcastMeterDataManager" },
            { NetworkComponentType.Broadcast_AppManager, "BroadcastAppManager" },
            { NetworkComponentType.ChannelView1, "BroadcastChannelView1" },
            { NetworkComponentType.BCV2, "BroadcastChannelView2" },
            { NetworkComponentType.Overview, "BroadcastOverviewScreen" },
            { NetworkComponentType.AutomationMenu, "BroadcastAutomationMenu" },
            { NetworkComponentType.EffectsMenu, "BroadcastEffectsMenu" },
            { NetworkComponentType.SetupMenu, "BroadcastSetupMenu" },
        };

        /// <summary>The id under which the system start sequencer knows the program of that kind.</summary>
        public static string GetSystemStartSequencerId(this NetworkComponentType networkComponentType)
        {
            string programName;
            return s_programNames.TryGetValue(networkComponentType, out programName) ? "TempestBroadcast." + programName : CanonicalName(networkComponentType);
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
