/*
 * Sets up the startup and shutdown sequence of the audio server process on top of the
 * AudioServerApp base class. ConfigureInitOrder adds named init sections into sections the base
 * class already provides, and ConfigureInitParameters supplies the values that those sections
 * read. The main section creates the assigner, then the project server and client, the card
 * managers, the DSP engine, automation and event management, in an order where each step relies on
 * objects built earlier. A later section starts services and threads, and a shutdown override
 * saves the project, runs safe-shutdown commands and reboots DSP computers on a background task.
 * The NTP console commands and the config-import handler are registered from init elements.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BroadcastAudioServer;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioServer;
using PRIRORA.AudioServer.AccessControl;
using PRIRORA.AudioServer.AudioUtils;
using PRIRORA.AudioServer.AudioUtilsLib;
using PRIRORA.AudioServer.CueAutomation;
using PRIRORA.AudioServer.EventManagement;
using PRIRORA.AudioServer.Initialisation;
using PRIRORA.AudioServer.LicenceManager;
using PRIRORA.AudioServer.Presets;
using PRIRORA.AudioServer.ProductionAutomation;
using PRIRORA.AudioServer.Settings;
using PRIRORA.AudioServer.SystemCapabilities;
using PRIRORA.AudioServer.SystemTime;
using PRIRORA.AudioServer.TimecodeLib;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.RegularExpressions;
using PRIRORA.ConsoleIO;
using PRIRORA.EventManagement;
using PRIRORA.EventManagement.Hosts.AudioServerInterfaces;
using PRIRORA.GenericFunctionLib;
using PRIRORA.KvmCardProxy;
using PRIRORA.KvmCardProxy.KvmControl;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.OfflineConfig;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform.Backup;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.AppInit;
using PRIRORA.TalbeVik.AppInit.Reporting;
using PRIRORA.SyncCardAdapterLib;
using PRIRORA.SyncCardServer;
using PRIRORA.TempestEmberPlus;
using PRIRORA.TimeUtils;
using PRIRORA.TslUmd;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
  /// <summary>
  /// Application subclass whose overrides and private init callbacks define what runs at startup
  /// and shutdown; it keeps no state of its own apart from the base-class Assigner and
  /// ProjectClient properties it sets.
  /// </summary>
  internal class ConnectionSerializer : AudioServerApp
  {
    public ConnectionSerializer () 
    { }

    /// <summary>
    /// Typed view of the base Assigner. The as-cast gives null if Assigner is unset or is some
    /// other type, so any caller running before InitAssigner would throw NullReferenceException.
    /// </summary>
    private DomainInfo DomainAssigner
    {
      get
      {
        return Assigner as DomainInfo;
      }
    }

    /// <summary>
    /// Calls the base first so that the console begin, main and end sections exist before this
    /// method looks them up and inserts into them.
    /// </summary>
    protected override void ConfigureInitOrder ()
    {
      base.ConfigureInitOrder();

      InitSection beginSection = new InitSection( "BroadcastAudioServerApp.Begin" );
      // The begin section holds only the timer-resolution step, and it is placed directly after
      // the console begin section, ahead of every element in the main section.
      beginSection.AddLast( CreateInitElement( "SetSystemTimerResolution", SetSystemTimerResolution ) );      
      TopLevelInitSection.AddAfter( GetConsoleAppBeginInitSection(), beginSection );

      // Main elements are appended to the end of the existing console main section, so they run
      // after whatever the base class put there.
      AddMainInitElements( GetConsoleAppMainInitSection() );

      InitSection midEndSection = new InitSection( "BroadcastAudioServerApp.MidEndInit" );
      AddMidEndInitElements( midEndSection );
      // Insertion is by element name, so the mid/end section runs right after the
      // "StartThreadTest" element of the console end section; that name must exist in the section.
      GetConsoleAppEndInitSection().AddAfter( "StartThreadTest", midEndSection );
    }
    

    /// <summary>
    /// Base parameters are registered first; these additions use string keys, so the compiler does
    /// not check them against the code that reads them.
    /// </summary>
    protected override void ConfigureInitParameters ()
    {
      base.ConfigureInitParameters();

      InitParameters.AddParameter<bool>( "AddConsoleInitSections.IsAssignerServer", true );
      InitParameters.AddParameter<bool>( "AddConsoleInitSections.HasProjectClient", true );
      InitParameters.AddParameter<bool>( "AddConsoleInitSections.HasTelnetAccessControl", true );

      InitParameters.AddParameter<string>( "InitTelnetAndSeverity.Prompt", "BroadcastAudioServer" );
      // The telnet console listens on port 2324 with the prompt above, and ReadFromConsole also
      // lets commands come from the local console.
      InitParameters.AddParameter<int>( "InitTelnetAndSeverity.TelnetPort", 2324 );
      InitParameters.AddParameter<bool>( "InitTelnetAndSeverity.ReadFromConsole", true );

      InitParameters.AddParameter<DetectionScope>( "DetectNetworkAdapters.DetectionScope", DetectionScope.All );
      InitParameters.AddParameter<bool>( "DetectNetworkAdapters.ShouldRestorePhysicalAdapters", true );
      InitParameters.AddParameter<bool>( "DetectNetworkAdapters.TryFixAdapterErrorStatus", true );
      InitParameters.AddParameter<bool>( "DetectNetworkAdapters.SaveAdapterSelectionOnDisk", true );
      InitParameters.AddParameter<bool>( "DisplaySystemInformation.Required", true );

      InitParameters.AddParameter<NetworkComponentType>( "StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.AudioServer );
      InitParameters.AddParameter<string>( "RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastAudioServer" );
      InitParameters.AddParameter<bool>( "RegisterWithSystemStartSequencer.HasGui", false );
      
      // The L suffix keeps the multiplication in long; in int arithmetic 8 * 1024 * 1024 * 1024
      // would overflow. Here 8 GiB is 8,589,934,592 bytes and the normal level is 6 GiB,
      // 6,442,450,944 bytes.
      InitParameters.AddParameter<long>( "GarbageTest.HighMemoryUse", 8L * 1024 * 1024 * 1024 );
      InitParameters.AddParameter<long>( "GarbageTest.NormalMemoryUse", 6L * 1024 * 1024 * 1024 );
      
      // Trace deltas are 100 MiB (104,857,600 bytes) for physical memory and 400 MiB (419,430,400
      // bytes) for GC memory.
      InitParameters.AddParameter<long>( "GarbageTest.PhysicalMemoryTraceDelta", 100L * 1024 * 1024 );
      InitParameters.AddParameter<long>( "GarbageTest.GcMemoryTraceDelta", 400L * 1024 * 1024 );
    }

    /// <summary>
    /// Elements run in the order they are appended here; several later entries use singletons or
    /// events that earlier entries create, so moving an entry can break the ones after it.
    /// </summary>
    private void AddMainInitElements(InitSection section)
    {
      section.AddLast( CreateInitElement( "Early Static Construction", new InitElementImpl( parameters => DoEarlyStaticConstruction () ) ) );
      section.AddLast( CreateInitElement( "Register Assigner EventArgs For Dante Types", new InitElementImpl( parameters => PRIRORA.DraneNo.PriroraVendor.RemoteDevicesUtil.RegisterAssignerEventArgsForDanteTypes() ) ) );
      section.AddLast( CreateInitElement( "Register Assigner EventArgs For IO Net Types", new InitElementImpl( parameters => ConsoleIONetworkTypesUtil.RegisterAssignerEventArgsForIONetTypes() ) ) );

      // Progress markers with arguments 20, 40 and 70 are placed between groups of elements, so
      // progress is reported as init passes each group.
      section.AddLast( CreateInitProgressReporter( 20 ) );

      // The assigner must come before Connectivity and Start Name Service, because both use
      // DomainAssigner, which is null until this runs.
      section.AddLast( CreateInitElement( "Assigner", InitAssigner ) );
      section.AddLast( CreateInitElement( "Project Server", new InitElementImpl( parameters => Singleton<Project>.Instance.InitServer() ) ) );
      section.AddLast( CreateInitElement( "Connectivity", InitConnectivity ) );

      section.AddLast( CreateInitElement( "Start Sync Card Service", new InitElementImpl( parameters => Singleton<SyncCardServiceManager>.Instance.StartSyncCardService() ) ) );
      // The inner AddSyncCardHandler call runs first and its result is passed to
      // FindAdapterAndRegisterCard; both use a real-mode surface id of 1, and both depend on the
      // sync card service started on the line before.
      section.AddLast( CreateInitElement( "Sync Card Proxy Manager", new InitElementImpl( parameters => Singleton<SyncCardAdapterManager>.Instance.FindAdapterAndRegisterCard( new SurfaceId(ConnectivityMode.Real, 1), Singleton<SyncCardServiceManager>.Instance.AddSyncCardHandler( new SurfaceId(ConnectivityMode.Real, 1) ) ) ) ) );
      section.AddLast( CreateInitElement( "KVM Card Proxy Manager", new InitElementImpl( parameters => Singleton<KvmCardProxyManager>.Instance.Initialise () ) ) );

      section.AddLast( CreateInitElement( "Timecode", new InitElementImpl( parameters => TimecodeSetup.Init () ) ) );
      // The engine reads the current system model and sample rate singletons when this element
      // runs, plus a monitor boot file and a map from each of six hardware variants to its own
      // boot image file.
      section.AddLast( CreateInitElement( "DSP Engine", new InitElementImpl( parameters => DspEngine.Init ( true, Singleton<SystemModel>.Instance.CurrentModel, Singleton<SystemSampleRate>.Instance, @"DspBootCode\Monitor.rtb",
                                                                                                                      new System.Collections.Generic.Dictionary<DspHardwareVariant, string> { { DspHardwareVariant.A16D16, @"DspBootCode\HardwareVariant6\DspEngineBoot_HwVar6.rtb" },
                                                                                                                                                                            { DspHardwareVariant.SrcEmulation, @"DspBootCode\HardwareVariant7\DspEngineBoot_HwVar7.rtb" },
                                                                                                                                                                            { DspHardwareVariant.DefEmulation, @"DspBootCode\HardwareVariant12\DspEngineBoot_HwVar12.rtb" },
                                                                                                                                                                            { DspHardwareVariant.DnvEmulation, @"DspBootCode\HardwareVariant13\DspEngineBoot_HwVar13.rtb" },
                                                                                                                                                                            { DspHardwareVariant.MadiEmulation, @"DspBootCode\HardwareVariant14\DspEngineBoot_HwVar14.rtb" },
                                                                                                                                                                            { DspHardwareVariant.SufEmulation, @"DspBootCode\HardwareVariant15\DspEngineBoot_HwVar15.rtb" }}) ) ) );
      section.AddLast( CreateInitElement( "Modal Dialogue Service", new InitElementImpl( parameters => DialogService.CreateService () ) ) );
      section.AddLast( CreateInitElement( "Modal Dialogue Manager", new InitElementImpl( parameters => DialogClient.CreateClient ( ComponentType.AudioServer ) ) ) );

      section.AddLast( CreateInitElement( "Offline Configuration", InitOfflineConfig ) );
      // Subscribes the DSP engine's handler to the project server's command-state feedback event;
      // this needs the project server from "Project Server" above and the engine set up by "DSP
      // Engine".
      section.AddLast( CreateInitElement( "Register Dsp Engine With Project", new InitElementImpl( parameters => Singleton<Project>.Instance.Server.Feedback.CommandExecutionStatechanged += DspEngine.DspConnectionHandler ) ) );

      // The local project client must exist before the next element, which passes Project.Client
      // into the generic storage dictionary.
      section.AddLast( CreateInitElement( "Local Project Client", InitLocalProjectClient ) );

      section.AddLast( CreateInitElement( "Generic Storage Legacy Project Items", new InitElementImpl( parameters => new GenericStorageProjectItemDictionary ( Singleton<Project>.Instance.Client, new[] { GenericStorageProjectItemType.Type1, GenericStorageProjectItemType.Type2 } ) ) ) );

      section.AddLast( CreateInitProgressReporter( 40 ) );

      // Early and late composition preparation surround the licence steps and the common audio
      // server entries, so those common entries run between ListDomain and SplitFunction.
      section.AddLast( CreateInitElement( "Broadcast Composition Early Preparation", new InitElementImpl( parameters => DomainSet.ListDomain () ) ) );
      section.AddLast( CreateInitElement( "Init Licence Manager", new InitElementImpl( parameters => Singleton<LicenceManager>.Instance.Initialise () ) ) );
      // Pack licences are applied only after the licence manager has been initialised on the line
      // before; the argument passed is false.
      section.AddLast( CreateInitElement( "Apply processing pack licences", new InitElementImpl( parameters => Singleton<SystemAudioProcessingPack>.Instance.ApplyPackLicences( false ) ) ) );
      AddCommonAudioServerEntriesToInitSection( section );
      section.AddLast( CreateInitElement( "Broadcast Composition Late Preparation", new InitElementImpl( parameters => DomainSet.SplitFunction () ) ) );

      section.AddLast( CreateInitElement( "TEngine Configuration Manager", new InitElementImpl( parameters => {var queue = Singleton<ImageQueue>.Instance;} ) ) );
      // The sub-host domains found for SubHostID.GPI are handed to the sync card adapter manager,
      // which was registered with the card earlier in this section.
      section.AddLast( CreateInitElement( "Handle pre-registered TCM Domains", new InitElementImpl( parameters => Singleton<SyncCardAdapterManager>.Instance.HandleGpioPreRegisteredToIoNet( GpiSubHostDomainsFinder.ExtractDrive.OpenSolution( SubHostID.GPI ) ) ) ) );

      section.AddLast( CreateInitElement( "Init EmberPlus", new InitElementImpl( parameters => new TempestEmberPlusServiceManager () ) ) );

      section.AddLast( CreateInitElement( "Automation", new InitElementImpl( parameters =>
                                                                                    {
                                                                                      // This needs to be done before CueManager.Init -> UpgradeSettingsToXml -> UpgradeLegacyAutomationSnapshots
                                                                                      // because UpgradeLegacyAutomationSnapshots also uses the script names.
                                                                                      GenericStorageAutomationHelper.SetupAutomationScriptNamesUsingNetworkGenericStorage();

                                                                                      // The string result is discarded; the call exists
                                                                                      // for its access to CueManager.Instance, made before
                                                                                      // the GPIO collection is initialised with that same
                                                                                      // Instance expression.
                                                                                      CueManager.Instance.ToString();
                                                                  
                                                                                      new CueManager.CueGpioCollection().Init( CueManager.Instance );

                                                                                      // Both ClearAllGpos handlers are added to one event,
                                                                                      // so a single raise clears outputs on the sync card
                                                                                      // adapter manager first and then on the KVM card
                                                                                      // proxy manager, in subscription order. Running this
                                                                                      // element again would add them a second time.
                                                                                      Singleton<CueManager>.Instance.ProjectClearGpioClearTempBodge +=
                                                                                                                                                Singleton<SyncCardAdapterManager>.Instance.ClearAllGpos;
                                                                                      Singleton<CueManager>.Instance.ProjectClearGpioClearTempBodge +=
                                                                                                                                                Singleton<KvmCardProxyManager>.Instance.ClearAllGpos;
                                                                                    } ) ) );

      section.AddLast( CreateInitElement( "Event Management", new InitElementImpl( parameters =>
                                                                                          {
                                                                                            new EventManagerHelperAssignerFunctions();
                                                                                            // Event management gets the CueManager singleton as
                                                                                            // its IO action provider, so it has to run after the
                                                                                            // Automation element has set up cue management.
                                                                                            Singleton<EventManager>.Instance.IOActionProvider = Singleton<CueManager>.Instance;
                                                                                            Singleton<EventManager>.Instance.PathAccessor = new EventManagerPathAccess();
                                                                                          } ) ) );

      section.AddLast( CreateInitElement( "Initialise EM StatusBar Listener", new InitElementImpl( parameters => Singleton<StatusBarMessageListener>.Instance.Init () ) ) );
      section.AddLast( CreateInitElement( "Initialise EM PSU Listener", new InitElementImpl( parameters => Singleton<PsuStatusListener>.Instance.Init () ) ) );
      section.AddLast( CreateInitElement( "Presets", new InitElementImpl( parameters => Singleton<PresetManager>.Instance.Init () ) ) );

      section.AddLast( CreateInitElement( "CopyManager", new InitElementImpl( parameters => new CopyManager () ) ) );

      section.AddLast( CreateInitElement( "Data Transfer Functions", new InitElementImpl( parameters => Singleton<DataTransferFunctions>.Instance.Init( new DataTransferProgressReporter(), new DataTransferStackDumper () ) ) ) );
      section.AddLast( CreateInitElement( "Export Functions", new InitElementImpl( parameters => {var converter = Singleton<AddinConverter>.Instance;} ) ) );
      section.AddLast( CreateInitElement( "Brightness Settings", new InitElementImpl( parameters => Singleton<BrightnessSettingManager>.Instance.Init () ) ) );
      section.AddLast( CreateInitElement( "LayerBank Settings", new InitElementImpl( parameters => Singleton<LayerBankSettingManager>.Instance.Init () ) ) );

      section.AddLast( CreateInitProgressReporter( 70 ) );

      section.AddLast( CreateInitElement( "Timecode Settings", new InitElementImpl( parameters => TimecodeSetup.LateInit () ) ) );
      section.AddLast( CreateInitElement( "Init system time management (NTP, date/time update etc.)", new InitElementImpl( parameters =>
                                                                                                                                   {
                                                                                                                                     // Assigner functions for system time are created
                                                                                                                                     // before the systemTIME console commands are added
                                                                                                                                     // to the interpreter.
                                                                                                                                     SystemTimeManager.MakeAssignerFunctions ();
                                                                                                                                     AddSystemTimeCommands ();
                                                                                                                                   } ) ) );

      section.AddLast( CreateInitElement( "Init Access Control management", new InitElementImpl( parameters => Singleton<AccessControlManager>.Instance.Initialise () ) ) );
      section.AddLast( CreateInitElement( "Kvm Control Manager", new InitElementImpl( parameters => new KvmControlManager () ) ) );
      section.AddLast( CreateInitElement( "Tsl Umd", new InitElementImpl( parameters => TslUmdManager.Initialise () ) ) );

      section.AddLast( CreateInitElement( "CSGS/USGS Load", new InitElementImpl( parameters =>
                                                                                        {
                                                                                          // Console storage values load before user storage
                                                                                          // values, and both load before the project is marked
                                                                                          // ready, which is the last entry in this section.
                                                                                          ConsoleStorageGenericStorage.LoadValuesFromFile();
                                                                                          UserStorageGenericStorage.LoadValuesFromFile();
                                                                                        } ) ) );

      section.AddLast( CreateInitElement( "Project Set Ready For Load", new InitElementImpl( parameters => Singleton<Project>.Instance.SetClientReadyForLoad () ) ) );
    }


    /// <summary>
    /// The Production Automation check runs when this section is built inside ConfigureInitOrder,
    /// not when its elements run, so the option must already be set at configuration time.
    /// </summary>
    private void AddMidEndInitElements(InitSection section)
    {
      // Uses DomainAssigner.MasterConnectivity, which depends on the assigner created and resolved
      // in the main section.
      section.AddLast(CreateInitElement("Start Name Service", StartNameService));
      section.AddLast(CreateInitElement("Set Process Priority", new InitElementImpl(parameters => Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal)));
      // Cue and event manager threads start only here, well after the main section has built and
      // connected both managers.
      section.AddLast(CreateInitElement("Start Cue Manager checking for changes", new InitElementImpl(parameters => Singleton<CueManager>.Instance.StartThreads())));
      section.AddLast(CreateInitElement("Start Event Manager threads", new InitElementImpl(parameters => Singleton<EventManager>.Instance.StartThreads())));
      // Auto-connect is turned on for the access control manager and for each meter bridge screen
      // component type before the authentication service is started.
      section.AddLast(CreateInitElement("Configure Authentication Service", new InitElementImpl(parameters =>
                                                                                                       {
                                                                                                         AuthenticationDatabase.Instance.SetAutoConnectForComponentType(NetworkComponentType.AccessControlManager);
                                                                                                         foreach (var networkComponentType in NetworkComponentTypeHelper.GetMeterBridgeScreenNetworkComponentTypes())
                                                                                                         {
                                                                                                           AuthenticationDatabase.Instance.SetAutoConnectForComponentType(networkComponentType);
                                                                                                         }

                                                                                                         AuthenticationDatabase.Instance.StartAuthenticationService();
                                                                                                       })));

      if (PRIRORA.Options.Options.HasProductionAutomation)
      {
        section.AddLast(CreateInitElement("Enable Production Automation", new InitElementImpl(parameters => ProdAutoSystem.TheSystem.InitConnection())));
      }

      section.AddLast(CreateInitElement("Init Patch Routing", new InitElementImpl(parameters => new PRIRORA.PatchRouting.PatchRoutingInit())));
    }

    /// <summary>
    /// Runs when an offline-config import starts. The project server is cleared, blocking, only if
    /// the imported client types include peripherals or network settings; any other import leaves
    /// it untouched.
    /// </summary>
    private void OnImportToClientsStarted(object sender, ConfigImportEventArgs e)
    {
      if (e.ClientTypes.Contains(ClientDataType.Peripherals) || e.ClientTypes.Contains(ClientDataType.NetworkSettings))
      {
        Singleton<Project>.Instance.Server.BlockingClearAll();
      }
    }

    /// <summary>
    /// Builds one command level with two commands and registers it with the interpreter singleton;
    /// SETntpserverIP needs a mandatory "address" argument.
    /// </summary>
    private static void AddSystemTimeCommands()
    {
      var systemTimeLevel = new CmdLevel("systemTIME", "System Clock Diagnostics");
      systemTimeLevel.AddCmd(new Cmd("ToggleNtpSynchStatus", "updates current date and time from NTP server", ToggleNtpSyncStatus));
      systemTimeLevel.AddCmd(new Cmd("SETntpserverIP", "set IP address of NTP server", SetNtpServerIp,
                                new MandatoryArgument("address", "address")));

      Singleton<Interp>.Instance.AddCmd(systemTimeLevel);
    }

    /// <summary>
    /// The mandatory "address" argument is read into a string through the out parameter and
    /// assigned as-is to the NTP server address property.
    /// </summary>
    private static void SetNtpServerIp(UserArgumentValues arguments)
    {
      string address;
      arguments.GetValueForArgument("address", out address);

      SystemTimeManager.TheInstance.NtpServerIpAddress = address;
    }

    /// <summary>
    /// Flips the NTP sync flag, then reads it again for the message, so the printed value is
    /// whatever the getter returns after the set.
    /// </summary>
    private static void ToggleNtpSyncStatus()
    {
      SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled = !SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled;
      Console.WriteLine("Syetem time NTP sync is now {0}", SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled);
    }

    /// <summary>
    /// The base shutdown tasks run first. This method then sets up progress reporting and returns
    /// at once, while the save, safe shutdown and reboot continue on a thread-pool task.
    /// </summary>
    protected override void DoBeginShutDownTasks(object sender, EventArgs eventArgs)
    {
      base.DoBeginShutDownTasks(sender, eventArgs);

      // Background-save progress goes to the shutdown progress combiner through a forwarder built
      // with argument 80; two more reporters, each registered with argument 10, cover safe
      // shutdown and reboot.
      ProgressEventForwarder saveProgressForwarder = new ProgressEventForwarder(LifetimeManagement.OnBeginShutDownProgressCombiner, 80);

      Singleton<Project>.Instance.Server.BackgroundCtrl.BgndSaveProgressChanged += saveProgressForwarder.UpdateProgress;
      int safeShutdownReporter = LifetimeManagement.OnBeginShutDownProgressCombiner.RegisterProgressReporter(10);
      int rebootReporter = LifetimeManagement.OnBeginShutDownProgressCombiner.RegisterProgressReporter(10);

      Task.Run(new Action(() =>
                          {
                            try
                            {
                              ThreadManager.AddAndSetDebugName("DoBeginShutdownTasks");

                              // The final background save runs before the safe-shutdown commands
                              // and the DSP reboot, so project data is saved before the DSP
                              // computers restart.
                              Singleton<Project>.Instance.Server.BackgroundCtrl.DoFinalBackgroundCheckAndSave();
                              new SafeShutdown(LifetimeManagement.OnBeginShutDownProgressCombiner, safeShutdownReporter).RunCommands();


                              AudioEngine.Instance.RebootDspComputers();

                              // A one-second pause after asking for the reboot, before the reboot
                              // reporter is set to 100.
                              Thread.Sleep(1000);

                              LifetimeManagement.OnBeginShutDownProgressCombiner.UpdateProgress(rebootReporter, 100);
                            }
                            catch (Exception e)
                            {
                              // Any exception is traced as an error. It is rethrown only when
                              // ProcessUtil.UnhandledExceptionsTerminateProcess is set, and that
                              // rethrow happens inside the task from Task.Run, which this method
                              // does not keep. If an exception occurs before the last step, the
                              // reboot reporter is never set to 100.
                              s_trace.TraceEvent(TraceEventType.Error, 0, "DoBeginShutDownTasks: Exception: {0}", e);
                              if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                              {
                                throw;
                              }
                            }
                            finally
                            {
                              // Clears the thread debug name on both the success and the failure
                              // path.
                              ThreadManager.ClearDebugName();
                            }
                          }));
    }
    #region AssignerPort

    private void InitAssigner(InitParameters parameters)
    {
      // Makes the assigner a DomainInfo for the audio server component type, which is the type
      // DomainAssigner casts to.
      Assigner = new DomainInfo(ComponentType.AudioServer);
    }

    private void InitConnectivity(InitParameters parameters)
    {
      DomainAssigner.ResolveDirectory();
    }
    #endregion


    #region OfflineConfigEngine

    private void InitOfflineConfig(InitParameters parameters)
    {
      // The engine is initialised before the handler is attached, because the subscription goes
      // through OfflineConfigEngine.Instance.
      OfflineConfigEngine.Init();

      OfflineConfigEngine.Instance.ImportToClientsStarted += OnImportToClientsStarted;
    }
    #endregion


    #region ProjectClient
    private void InitLocalProjectClient(InitParameters parameters)
    {
      // The client gets a new command scope, and the base ProjectClient property is set to the
      // client the project singleton now holds.
      CommandScope commandScope = new CommandScope();

      Singleton<Project>.Instance.InitClient( commandScope );
      ProjectClient = Singleton<Project>.Instance.Client;
    }
    #endregion

    #region RemoteDevices
    private void StartNameService(InitParameters parameters)
    {
      DomainAssigner.MasterConnectivity.InitNameService();
    }
    #endregion
  }
}
