/*
 * Builds the control surface's assigner: a ConnectedAssigner for this app as a ControlSurface
 * component, with control and function dictionary sizes read from an ini file and clients for
 * three servers: the network control surface, the broadcast console and the output controller.
 * After the base constructor runs, an AssignerDictionarySizeManager is attached, the status bar
 * becomes the default message display, and assigner status messages go to a severity trace source.
 * Debug messages are traced only in development mode. The two size methods report the real entry
 * counts, read through IAssignerInternals, for the manager's integrity check.
 */
#region Using Directives

using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

#endregion

namespace BroadcastControlSurface
{
    /// <summary>
    /// Encapsulates channel assignments within the assigner to properly configure those assignments.
    /// </summary>
    public class DockingPaneResolver : ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        #region Private Fields

        /// <summary>
        /// Receives this resolver, which reports its real dictionary sizes through the
        /// IReportsAssignerDictionarySizes methods below.
        /// </summary>
        private readonly AssignerDictionarySizeManager dictionarySizeManager;

        #endregion

        #region Construction and Finalization

        /// <summary>
        /// A latency manager in Normal mode is built only when the process runs on a console or
        /// pretends to; otherwise null is passed. The three boolean flags are passed positionally
        /// as they stand.
        /// </summary>
        public DockingPaneResolver() : base(ServerLocation.ThisApp, ComponentType.ControlSurface,
            Singleton<HostNetworkInfo>.Instance,
            AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
            AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
            PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole
                ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.Normal)
                : null, true, false, true,
            new[]
            {
                new ClientCreationInfo
                {
                    // One ClientCreationInfo per remote server, each pairing a server location
                    // with the component type expected there.
                    ServerLocation = ServerLocation.Network,
                    ServerNetworkComponentType = NetworkComponentType.ControlSurface,
                },
                new ClientCreationInfo
                {
                    ServerLocation = ServerLocation.Console,
                    ServerNetworkComponentType = NetworkComponentType.BroadcastConsole,
                },
                new ClientCreationInfo
                {
                    ServerLocation = ServerLocation.OutputController,
                    ServerNetworkComponentType = NetworkComponentType.OutputController,
                },
            })
        {
            // C# runs the base constructor first, so the manager receives an assigner whose base
            // part is already set up.
            dictionarySizeManager
                = new AssignerDictionarySizeManager(this);

            // Makes a new StatusBarMessageDisplay the default display for assigner control
            // messages.
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());

            // Subscribed only here, so status events raised during base construction do not reach
            // OnAssignerStatus.
            AssignerStatusEvent += OnAssignerStatus;
        }

        #endregion

        /// <summary>
        /// Static and shared by all instances, because OnAssignerStatus is static and writes here.
        /// </summary>
        private static SeverityTraceSource traceSource = new SeverityTraceSource("ControlSurfaceAssigner");

        /// <summary>
        /// Both error kinds are traced as Error and everything else as Information. Debug kinds are
        /// traced only in development mode. For example, a DebugErrorMsgEventArgs outside
        /// development mode is dropped, while an ErrorMsgEventArgs is always traced as Error.
        /// </summary>
        private static void OnAssignerStatus(object sender, MsgEventArgs e)
        {
            bool isError = e is DebugErrorMsgEventArgs || e is ErrorMsgEventArgs;
            if (e is DebugMsgEventArgs || e is DebugErrorMsgEventArgs)
            {
                if (PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode)
                {
                    traceSource.TraceEvent(isError ? TraceEventType.Error : TraceEventType.Information, 0,
                        e.Message);
                }
            }
            else
            {
                traceSource.TraceEvent(isError ? TraceEventType.Error : TraceEventType.Information, 0,
                    e.Message);
            }
        }

        #region IReportsAssignerDictionarySizes Members

        /// <summary>
        /// Gets the number of Assigner control entries for the AssignerDictionarySizeManager's internal integrity check.
        /// </summary>
        /// <returns>The actual number of control entries</returns>
        public int GetControlDictionarySize()
        {
            // Reads the count through the IAssignerInternals interface that this assigner
            // implements.
            return ((IAssignerInternals) this).GetControlDictionarySize();
        }

        /// <summary>
        /// Gets the number of Assigner function entries for the AssignerDictionarySizeManager's internal integrity check.
        /// </summary>
        /// <returns>The actual number of function entries</returns>
        public int GetFunctionDictionarySize()
        {
            // Same route as the control count, for the function dictionary.
            return ((IAssignerInternals) this).GetFunctionDictionarySize();
        }

        #endregion
    }

    /// <summary>
    /// The constructor accepts a string and stores nothing, so the attribute carries only its
    /// presence as metadata.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
