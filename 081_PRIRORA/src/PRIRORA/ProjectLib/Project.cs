/*
 * Holds the process-wide project server and client and sets them up in stages. InitServer creates
 * the project directories, builds the Server and its slot assignments, then restores the last
 * saved project info from disk. InitClient builds the Client and chooses a remote or in-process
 * callback handler. SetClientReadyForLoad then runs the client's late init tasks and marks it
 * ready. The later methods read Server and CallbackHandler, so they rely on the matching init
 * calls having run first.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ServiceModel;
using PRIRORA.NetworkTypes;

using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.Severity;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.ProjectLib
{
    public class Project : Singleton<Project>
    {
        #region Server and Client

        private Client _client;
        private Server _server;
        private ProjectServiceCallbackHandler _callbackHandler;
        private RemoteClientDataAssignments _serverSlotAssignments;
        /// <summary>
        /// Created once in the constructor and readonly, so every caller of GcModeControl gets the
        /// same instance for the singleton's lifetime.
        /// </summary>
        private readonly GcControl _gcModeControl;
        private ConnectivityCommandHandler _connectCommandHandler;
        private ClientInit _clientInit;


        static private readonly SeverityTraceSource _trace =
            new SeverityTraceSource("Project", SourceLevels.Information);

        public Project()
        {
            _gcModeControl = new GcControl();
        }

        public void InitServer()
        {
            // Directory creation failures are only logged here, so the Server is still created
            // when the folders could not be made.
            InitPaths();
            Server = new Server();
            new RemoteSyncStatusHandler();
            new global::Project.ProjectSystemDiags();
            new global::Project.UsbDiskHandlingPlugin();
            ServerSlotAssignments = new RemoteClientDataAssignments(Server);
            // Runs last, after the Server and its slot assignments exist.
            Server.State.LoadProjectInfoFromDisk();
        }

        public void InitPaths()
        {
            try
            {
                Directory.CreateDirectory(SystemFilePaths.UserProjectsDir);
                Directory.CreateDirectory(SystemFilePaths.UserTemplateProjectsDir);
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", e);
            }
        }

        public Server Server
        {
            get { return _server; }
            private set { _server = value; }
        }

        public Client Client
        {
            get { return _client; }
            private set { _client = value; }
        }

        public ProjectServiceCallbackHandler CallbackHandler
        {
            get { return _callbackHandler; }
            private set { _callbackHandler = value; }
        }

        // Client slot assignments. 
        public RemoteClientDataAssignments ServerSlotAssignments
        {
            get { return _serverSlotAssignments; }
            private set { _serverSlotAssignments = value; }
        }

        public GcControl GcModeControl => _gcModeControl;

        public void InitClient(ClientInit clientInit)
        {
            // Together with the next assert, this makes InitClient a one-time call.
            PriroraAssert.Assert(Client == null);
            PriroraAssert.Assert(_clientInit == null);

            _clientInit = clientInit;

            var networkGroup = NetworkGroupManager.Instance.GetNetworkGroup();
            var networkIndex = (uint)NetworkGroupManager.Instance.GetNetworkIndex();

            Client = new Client(clientInit.ClientComponentType, networkGroup, networkIndex,
                Process.GetCurrentProcess().Id);

            Client.SetAllowedLoadOrderedProjectItemNames(_clientInit.LoadOrderList);

            // A client outside the server app talks to the server remotely. Any other location
            // uses the in-process Server's service, which needs InitServer to have run first.
            if (clientInit.Location == ClientLocation.OutsideServerApp)
            {
                CallbackHandler = new RemoteServiceCallbackHandler(Client, ConnectionUtilities.MyAudioServerType());
            }
            else
            {
                PriroraAssert.Assert(Server != null);

                CallbackHandler = new global::Project.LocalServiceCallbackHandler(Client, Server.TheService);
            }

        }

        public void SetClientReadyForLoad() 
        {        
            // Requires InitClient to have run, since both _clientInit and Client are set there.
            PriroraAssert.Assert(_clientInit != null);
            PriroraAssert.Assert(Client != null);

            _clientInit.DoLateInitTasks(Client);

            Client.SetReadyForLoad();
        }

        public void CreateClientConnectivityHandler()
        {
            // Takes CallbackHandler as it is now, so this must follow InitClient or the handler
            // gets null.
            _connectCommandHandler = new ConnectivityCommandHandler(CallbackHandler);
        }

        public void CreateAudioServerAssignerFunctionsAndControls()
        {
            new ProjectNavigatorAssignerFunction("ShowfilesNavigator", AssignerRegularity.Regular, 0, 0, DisplayAs.FileBrowser);

            new DriveSpaceInfoAssignerFunction("System Drive Space");

            // Dereferences Server, so InitServer must have run first.
            Server.ConfigMonitor.AssignConsoleConfigFunction();

        }
        #endregion Server and Client
    }
}
