/*
 * Sets up this application's own connected assigner. The constructor passes the base class a fixed
 * location and component type, dictionary sizes read from the ini file, and three outbound client
 * connections, then builds a dictionary size manager around the finished object. The two public
 * size methods satisfy IReportsAssignerDictionarySizes by forwarding to the base class's
 * IAssignerInternals implementation.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.Effects.ViewModels.Common;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.UIFramework.Common;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.FrontPanel.Shared;

namespace BroadcastEffectsMenu
{
    /// <summary>
    /// Object that provides helper methods.
    /// Acts as an "Assigner" in its own right.
    /// </summary>
    class DeviceHelper : ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        /// <summary>
        /// Created only after the base constructor completes, because it is given this instance.
        /// </summary>
        private readonly AssignerDictionarySizeManager dictionarySizeManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceHelper()
            : base(ServerLocation.NotApplicable, ComponentType.BroadcastEffectsMenu, Singleton<HostNetworkInfo>.Instance,
            AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
            AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
            (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole) ? new AssignerLatencyManager(AssignerLatencyMode.Inactive) : null,
            hasTelnetAccessControl: true, isAssignerServer: false, connectToIoNetAssigner: true,
            clientCreationInfoCollection: new[]
                                          {
                                              new ClientCreationInfo { ServerLocation = ServerLocation.LocalHost, ServerNetworkComponentType = NetworkComponentType.SouthOutputAssigner },
                                              new ClientCreationInfo { ServerLocation = ServerLocation.ToParent, ServerNetworkComponentType = NetworkComponentType.AlphaDevice },
                                              new ClientCreationInfo { ServerLocation = ServerLocation.ToChild, ServerNetworkComponentType = NetworkComponentType.OnAirRedundancyAssigner }
                                          }
            )
        {
            // This runs after the base constructor, so the manager receives a fully constructed
            // assigner. The base was given a latency manager only when running on a console or
            // pretending to, and null otherwise.
            dictionarySizeManager = new AssignerDictionarySizeManager(this);
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());
        }

        /// <summary>
        /// Gets the control dictionary size.
        /// </summary>
        /// <returns>Control dictionary size.</returns>
        public int GetControlDictionarySize()
        {
            // The interface cast selects the IAssignerInternals implementation rather than this
            // same-named public method, so the call does not recurse.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        /// <summary>
        /// Gets the function dictionary size.
        /// </summary>
        /// <returns>Function dictionary size.</returns>
        public int GetFunctionDictionarySize()
        {
            // Forwards through the same interface cast as the control size, for the same reason.
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
    }
}
