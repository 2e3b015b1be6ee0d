/*
 * Front panel version of the project client initialisation, running outside the server app. It
 * supplies the order in which named configuration sections are loaded. Its late init step
 * subscribes a command mode handler to the project singleton's client.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared.Helper;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;
using ClientLocation = PRIRORA.ProjectLib.ClientLocation;
using ComponentType = PRIRORA.NetworkTypes.ComponentType;

namespace BroadcastFrontPanel
{
    /// <summary>
    /// Receives initialisation messages for configuration loaded from project files
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal class FrontPanelClientInit : ClientInit
    {
        public override List<string> LoadOrderList
        {
            get
            {
                // Sections load in this order, from Misc first to TileSoftKeyFunctionGroups last.
                var loadOrder = new List<string>
                {
                    "Misc",
                    "Layers",
                    "MasterSelectedPath",
                    "MasterFaderPath",
                    "FocusFaderPath",
                    "FocusLockMode",
                    "Monitoring",
                    "TileSoftKeyFunctionGroups",
                };

                // A new list is built on every get, so a caller that changes the returned list
                // does not affect later calls.
                return loadOrder.ToList();
            }
        }

        public FrontPanelClientInit()
            : base(ComponentType.FrontPanel, ClientLocation.OutsideServerApp)
        {
        }

        /// <summary>
        /// The handler is attached to the client held by the Project singleton, not to the client
        /// passed in.
        /// </summary>
        public override void DoLateInitTasks(Client client)
        {
            // Always do callbacks
            Singleton<PRIRORA.ProjectLib.Project>.Instance.Client.CommandModeChanged += ProjectCommandModeHandler.OnCommandModeChanged;
        }
    }
}
