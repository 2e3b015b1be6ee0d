/*
 * Sets up the control surface's assigner as a ConnectedAssigner serving at the public location. It
 * also connects as a client to three other component types at the private, public-low and console
 * locations. Its constructor takes dictionary sizes from the ini file and adds a normal-mode
 * latency manager only on a console or when pretending to be one. It then sets a status-bar
 * default message display and sends assigner status messages to the trace log, where debug
 * messages appear only in development mode. The two size getters expose the base class's
 * IAssignerInternals values through IReportsAssignerDictionarySizes.
 */
using PRIRORA.TalbeVik;

namespace BroadcastControlSurface
{
    using System;
    using PRIRORA.AssignerNetworked;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;
    using PRIRORA.NetworkUtils;
    using PRIRORA.Severity;
    using PRIRORA.AssignerLatencyManagerLib;
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkDatabaseLib;
    using PRIRORA.StatusBarLib;

    /// <summary>
    /// Management of assigned functions.
    /// </summary>
    public class ControlSurfaceAssigner : ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        /// <summary>
        /// Created with this assigner once the base constructor has finished.
        /// </summary>
        private readonly AssignerDictionarySizeManager dictionarySizeManager;

        /// <summary>
        /// Dictionary sizes come from the ini file; a latency manager in normal mode is created only
        /// on a console or when pretending to be one, otherwise none is passed.
        /// </summary>
        public ControlSurfaceAssigner()
            : base(ServerLocation.Public, ComponentType.ControlSurface, Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole) ? new AssignerLatencyManager(AssignerLatencyMode.Normal) : null,
                true, false, true,
                new[]
                    {
                        new ClientCreationInfo
                            {
                                // Each entry names a server location and component type for one
                                // client connection. This gives three connections in total.
                                ServerLocation = ServerLocation.Private,
                                ServerNetworkComponentType = NetworkComponentType.CrestronControlProcessor
                            },
                        new ClientCreationInfo
                            {
                                ServerLocation = ServerLocation.PublicLow,
                                ServerNetworkComponentType = PRIRORA.NetworkDatabaseLib.NetworkComponentType.BroadcastEnumeratorController
                            },
                        new ClientCreationInfo
                            {
                                ServerLocation = ServerLocation.Console,
                                ServerNetworkComponentType = PRIRORA.NetworkDatabaseLib.NetworkComponentType.BroadcastConsoleNeutronSpoof
                            }
                    })
        {
            dictionarySizeManager = new AssignerDictionarySizeManager(this);
            // Sets the default display used for assigner control messages to a
            // StatusBarMessageDisplay.
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());
            // The handler is static and only writes to s_trace.
            AssignerStatusEvent += OnAssignerStatus;
        }

        /// <summary>
        /// Shared by all instances and used only by OnAssignerStatus.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ControlSurfaceAssigner");

        /// <summary>
        /// Handle status messages from ConnectedAssigner.
        /// </summary>
        private static void OnAssignerStatus(object sender, MsgEventArgs e)
        {
            // DebugErrorMsgEventArgs and ErrorMsgEventArgs trace as Error, and everything else as
            // Information. A DebugErrorMsgEventArgs is therefore an Error that is logged only in
            // development mode.
            var isError = e is DebugErrorMsgEventArgs || e is ErrorMsgEventArgs;
            if (e is DebugMsgEventArgs || e is DebugErrorMsgEventArgs)
            {
                if (PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode)
                {
                    s_trace.TraceEvent(isError ? System.Diagnostics.TraceEventType.Error : System.Diagnostics.TraceEventType.Information, 0, e.Message);
                }
            }
            else
            {
                // Non-debug messages are always traced, whatever the mode.
                s_trace.TraceEvent(isError ? System.Diagnostics.TraceEventType.Error : System.Diagnostics.TraceEventType.Information, 0, e.Message);
            }
        }

        public int GetControlDictionarySize()
        {
            // The cast selects the IAssignerInternals implementation from the base class, so this
            // public method reports its value.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize()
        {
            // Same pattern as the control size, for the function dictionary.
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
    }
}
