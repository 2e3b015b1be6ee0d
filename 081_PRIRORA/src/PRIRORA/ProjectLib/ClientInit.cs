using System.Collections.Generic;
using System.Timers;
using System.Windows.Forms;
using PRIRORA.TempestUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Subclasses supply the load order and late-init work; the component type and location are
    /// fixed once constructed.
    /// </summary>
    public abstract class ClientInit
    {
        protected ClientInit(ComponentType clientComponentType, ClientLocation location)
        {
            ClientComponentType = clientComponentType;
            Location = location;
        }

        public ComponentType ClientComponentType { get; private set; }
        public ClientLocation Location { get; }

        public abstract List<string> LoadOrderList { get; }

        /// <summary>
        /// Gets the Client itself, so it can run work that needs a constructed client.
        /// </summary>
        public abstract void DoLateInitTasks(Client client);
    }
}
