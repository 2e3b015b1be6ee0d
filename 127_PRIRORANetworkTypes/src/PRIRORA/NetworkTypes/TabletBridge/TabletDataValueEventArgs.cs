using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.TabletBridge
{
    /// <summary>The tablet controllers known to the console (the "ControllerConnections" function, 196).</summary>
    [DataContract]
    public class TabletDataValueEventArgs : ValueEventArgs
    {
        public TabletDataValueEventArgs(IEnumerable<TabletConnectionData> connections)
        {
            Connections = new List<TabletConnectionData>(connections);
        }

        [DataMember] public List<TabletConnectionData> Connections { get; private set; }
    }

    /// <summary>
    /// A command chosen for one tablet controller in the tablet connections menu (196), sent through the
    /// "ControllersInput" control: the tablet, and the regularity, regular and command of the option chosen.
    /// </summary>
    [DataContract]
    public class TabletCommandValueEventArgs : TabletDataValueEventArgs
    {
        public TabletCommandValueEventArgs(TabletConnectionData connection, AssignerRegularity regularity, int regular, TabletConnectionCommand command)
            : base(new[] { connection })
        {
            Regularity = regularity;
            Regular = regular;
            Command = command;
        }

        [DataMember] public AssignerRegularity Regularity { get; private set; }
        [DataMember] public int Regular { get; private set; }
        [DataMember] public TabletConnectionCommand Command { get; private set; }
    }
}
