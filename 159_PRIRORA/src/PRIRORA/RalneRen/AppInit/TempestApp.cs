/*
 * Sets up the platform settings, cryptography provider and start-up sequence shared by
 * applications built on TempestApp. The static constructor fixes the cryptography provider and the
 * hardware and software platform once per process, before any instance exists. ConfigureInitOrder
 * appends a "TempestApp.Begin" section of named steps to TopLevelInitSection. Each step is a
 * method taking InitParameters and reading its own dotted settings from them. The protected steps
 * further down (command interpreter, assigner, waits, tests) are not in that section, so derived
 * classes must place them in their own sections. Lifetime events go to virtual Do*Tasks handlers,
 * and the SSS callbacks turn close requests into LifetimeManagement shutdown notifications.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.Utils.NativeInterop.Win32;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.Telnet;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Platform;
using PRIRORA.TalbeVik.Platform.Cryptography;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.Diagnostics;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.UtilsLib;
using Exception = System.Exception;
using Thread = System.Threading.Thread;
using Environment = System.Environment;
using ServerLocation = PRIRORA.NetworkTypes.ServerLocation;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.RalneRen.AppInit
{
    using Assigner = PRIRORA.AssignerLib.Assigner;

    public partial class TempestApp : PriroraApp
    {
        /// <summary>
        /// Backing field for Assigner. InitialiseAssigner fills it, and OpenAssignerService,
        /// WaitForAssignerClientsToConnect and InitTelnetAccessControl read it, so those steps must
        /// come after InitialiseAssigner.
        /// </summary>
        private Assigner assigner;
        /// <summary>
        /// Backing field for ProjectClient. Nothing here sets it, so a derived class must assign
        /// ProjectClient before WaitForProjectClientRestore or that step only logs an error.
        /// </summary>
        private IProjectClient projectClient;

        /// <summary>
        /// Runs once per process, before the first instance or static member is used. Windows
        /// Embedded gets TempestConsoleCryptography; every other host gets PcCryptography, tracing
        /// at Information level.
        /// </summary>
        static TempestApp()
        {
            if (UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded)
            {
                Cryptography.SetCryptographyProvider(new TempestConsoleCryptography());
            }
            else
            {
                Cryptography.SetCryptographyProvider(new PcCryptography(new SeverityTraceSource("PcCryptography", SourceLevels.Information)));
            }

            // Case-insensitive substring test on the executable name: "MeterBridge.exe" and
            // "xmeterbridgey" both match. The result only matters on Windows Embedded.
            var isMeterbridge = UtilsLib.ProcessUtil.ExecutableName.IndexOf("meterbridge", StringComparison.InvariantCultureIgnoreCase) >= 0;
            // Outcomes of the nested conditional: embedded with a matching name gives
            // TempestMeterBridge, embedded otherwise gives TempestConsole, and a non-embedded host
            // gives Pc whatever its name.
            TalbeVik.ProcessUtil.SetHardwarePlatform(UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded ? isMeterbridge ? HardwarePlatform.TempestMeterBridge : HardwarePlatform.TempestConsole : HardwarePlatform.Pc);
            TalbeVik.ProcessUtil.SetSoftwarePlatform(UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded ? SoftwarePlatform.WindowsEmbedded : SoftwarePlatform.Windows);

            // Because the static constructor runs before any instance method, this always precedes
            // ListThreads.AddCommands in AddCommonCommands.
            ListThreads.Init();
        }

        public TempestApp()
        {
        }

        protected Assigner Assigner
        {
            get { return assigner; }
            set { assigner = value; }
        }

        protected IProjectClient ProjectClient
        {
            get { return projectClient; }
            set { projectClient = value; }
        }

        /// <summary>
        /// Set to true only in OnSssBeginClose and never cleared here. Derived code can read it to
        /// tell an SSS-driven shutdown from others.
        /// </summary>
        protected bool ShutdownViaSssRequested
        {
            get;
            private set;
        }

        /// <summary>
        /// Does not call the base implementation, so this override contributes only the Begin
        /// section. Derived classes override again to add their own sections after it.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            ConfigureAppBeginInitSection();
        }

        /// <summary>
        /// The lifetime handlers below only trace in this class. StartInitialisation subscribes
        /// them, so an override runs on each event without re-subscribing, and it must call base to
        /// keep the trace line.
        /// </summary>
        protected virtual void DoSuspendTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TempestApp.DoSuspendTasks");
        }

        protected virtual void DoResumeTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TempestApp.DoResumeTasks");
        }

        protected virtual void DoLockTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TempestApp.DoLockTasks");
        }

        protected virtual void DoUnlockTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TempestApp.DoUnlockTasks");
        }

        protected virtual void DoEndInitTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TempestApp.DoEndInitTasks");
        }

        protected virtual void DoBeginShutDownTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TempestApp.DoBeginShutDownTasks");
        }

        protected virtual void DoShutDownTasks(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "TempestApp.DoShutDownTasks");
        }

        /// <summary>
        /// Builds an init element that reports a fixed progress value. The Begin section uses it at
        /// 5, 10 and 15 so progress rises in step with the init work.
        /// </summary>
        protected InitProgressReporter CreateInitProgressReporter(int progress)
        {
            return new InitProgressReporter(s_trace, progress);
        }

        protected InitSection GetAppBeginInitSection()
        {
            return TopLevelInitSection.GetInitSection("TempestApp.Begin");
        }

        private void ConfigureAppBeginInitSection()
        {
            InitSection appBeginInitSection = new InitSection("TempestApp.Begin", false);

            // Exception hooks come first so that any later step that throws is reported through
            // them. StartInitialisation precedes every step that could trigger lifetime events.
            appBeginInitSection.AddLast(CreateInitElement("RegisterForUnhandledExceptions", RegisterForUnhandledExceptions));
            appBeginInitSection.AddLast(CreateInitElement("AddMainThreadToThreadManager", base.AddMainThreadToThreadManager));
            appBeginInitSection.AddLast(CreateInitElement("SetThreadCulture", SetThreadCulture));
            appBeginInitSection.AddLast(CreateInitElement("StartInitialisation", StartInitialisation));
            appBeginInitSection.AddLast(CreateInitElement("InitTelnetAndSeverity", InitTelnetAndSeverity));
            appBeginInitSection.AddLast(CreateInitElement("InitLogFileArchiver", InitLogFileArchiver));
            appBeginInitSection.AddLast(CreateInitElement("BeginTrace", BeginTrace));
            appBeginInitSection.AddLast(CreateInitElement("RegisterWithSystemStartSequencer", RegisterWithSystemStartSequencer));
            // The first progress checkpoint comes after SSS registration, so when the app is
            // started via SSS the client is loaded before any progress is reported.
            appBeginInitSection.AddLast(CreateInitProgressReporter(5));
            appBeginInitSection.AddLast(CreateInitElement("DetectNetworkAdapters", DetectNetworkAdapters));
            appBeginInitSection.AddLast(CreateInitElement("DisplaySystemInformation", DisplaySystemInformation));
            appBeginInitSection.AddLast(CreateInitProgressReporter(10));
            appBeginInitSection.AddLast(CreateInitElement("StartNetworkDatabaseDiscovery", StartNetworkDatabaseDiscovery));
            appBeginInitSection.AddLast(CreateInitElement("RegisterForSystemTimeChanges", RegisterForSystemTimeChanges));
            appBeginInitSection.AddLast(CreateInitProgressReporter(15));

            // Appended last, so any section already in TopLevelInitSection runs before this one.
            // Derived overrides that add sections after calling this method get theirs afterwards.
            TopLevelInitSection.AddLast(appBeginInitSection);
        }

        /// <summary>
        /// The AppDomain and task-scheduler hooks are always attached. The dispatcher hook is
        /// attached only when the parameter exists and is true, so a missing parameter means no WPF
        /// hook.
        /// </summary>
        private void RegisterForUnhandledExceptions(InitParameters parameters)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            bool includeDispatcherExceptions;
            if (parameters.TryGetParameter("RegisterForUnhandledExceptions.IncludeDispatcherExceptions", out includeDispatcherExceptions) && includeDispatcherExceptions)
            {
                RegisterForDispatcherExceptions();
            }
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        // Apart, so that a console program (under Mono, which has no WPF) never loads WPF.
        private static void RegisterForDispatcherExceptions()
        {
            // Application.Current is null until a WPF Application object exists, so this must only
            // be requested after one has been created.
            System.Windows.Application.Current.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }

        private void SetThreadCulture(InitParameters parameters)
        {
            // Culture is forced to en-GB whatever the machine setting is.
            // DefaultThreadCurrentCulture only covers threads created later, so the already
            // running current thread is set separately on the next line.
            var cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        /// <summary>
        /// Handlers are subscribed before InformBeginInit so that none of the lifetime events from
        /// this point on are missed. EndInitialisation later makes the matching InformEndInit call.
        /// </summary>
        private void StartInitialisation(InitParameters parameters)
        {
            UtilsLib.Platform.LifetimeManagement.OnSuspend += DoSuspendTasks;
            UtilsLib.Platform.LifetimeManagement.OnResume += DoResumeTasks;
            UtilsLib.Platform.LifetimeManagement.OnLock += DoLockTasks;
            UtilsLib.Platform.LifetimeManagement.OnUnlock += DoUnlockTasks;
            UtilsLib.LifetimeManagement.OnEndInit += DoEndInitTasks;
            UtilsLib.LifetimeManagement.OnBeginShutDown += DoBeginShutDownTasks;
            UtilsLib.LifetimeManagement.OnShutDown += DoShutDownTasks;

            UtilsLib.LifetimeManagement.InformBeginInit();
        }

        /// <summary>
        /// Logs are archived at start-up only when the process was not started via SSS. The value
        /// passed is 10L*1024*1024*1024 = 10,737,418,240 on a console and 128L*1024*1024 =
        /// 134,217,728 otherwise. The L suffix keeps the product in long, because 10 GiB exceeds
        /// int.MaxValue.
        /// </summary>
        private void InitLogFileArchiver(InitParameters parameters)
        {
            LogFileArchiver.Init();
            if (!SystemStartSequencerClient.IsStartedUsingSss)
            {
                LogFileArchiver.ArchiveLogs(TempestUtils.ProcessUtil.IsOnAConsole ? 10L*1024*1024*1024 : 128L*1024*1024, null);
            }
        }

        private void BeginTrace(InitParameters parameters)
        {
            // Trace begins with the system information string, after InitTelnetAndSeverity and
            // InitLogFileArchiver in the Begin section.
            s_trace.Begin(TempestUtils.ProcessUtil.GetSystemInformationString());
            PriroraAssert.RegisterTraceSource(new SeverityTraceSource("PriroraAssert"));
        }

        /// <summary>
        /// DetectionScope is mandatory and its absence throws ArgumentException, which aborts this
        /// init step. The three flags are optional: their TryGetParameter results are ignored, so a
        /// missing flag is not an error.
        /// </summary>
        private void DetectNetworkAdapters(InitParameters parameters)
        {
            DetectionScope detectionScope;
            if (!parameters.TryGetParameter("DetectNetworkAdapters.DetectionScope", out detectionScope))
            {
                throw new ArgumentException("Could not get parameter: DetectNetworkAdapters.DetectionScope");
            }
            bool tryFixAdapterErrorStatus;
            parameters.TryGetParameter("DetectNetworkAdapters.TryFixAdapterErrorStatus", out tryFixAdapterErrorStatus);
            bool shouldRestorePhysicalAdapters;
            parameters.TryGetParameter("DetectNetworkAdapters.ShouldRestorePhysicalAdapters", out shouldRestorePhysicalAdapters);
            bool saveAdapterSelectionOnDisk;
            parameters.TryGetParameter("DetectNetworkAdapters.SaveAdapterSelectionOnDisk", out saveAdapterSelectionOnDisk);

            Singleton<NetworkAdapters>.Instance.DetectAdapters(detectionScope, tryFixAdapterErrorStatus, shouldRestorePhysicalAdapters, saveAdapterSelectionOnDisk);
        }

        /// <summary>
        /// Logs nothing unless DisplaySystemInformation.Required is present and true.
        /// HardwareInformation.BuildData runs before any of its properties is read.
        /// </summary>
        private void DisplaySystemInformation(InitParameters parameters)
        {
            bool required;
            if (parameters.TryGetParameter("DisplaySystemInformation.Required", out required) && required)
            {
                HardwareInformation.BuildData();
                FileVersionInfo versionInfo = UtilsLib.ProcessUtil.ExecutableVersionInfo;
                s_trace.TraceInformation("Executable Version: (" + versionInfo.ProductVersion + ", " + versionInfo.FileVersion + ")");
                s_trace.TraceInformation("Execution Mode: {0}", UtilsLib.ProcessUtil.IsInDevelopmentMode ? "Development" : "Retail");
                // Any architecture other than X64 is reported as "32-bit".
                s_trace.TraceInformation("Platform: ({0}, {1})", TempestUtils.ProcessUtil.IsOnAConsole ? "Console" : "PC", UtilsLib.ProcessUtil.Architecture == Architecture.X64 ? "64-bit" : "32-bit");
                s_trace.TraceInformation("Machine Name: " + UtilsLib.ProcessUtil.MachineName);
                s_trace.TraceInformation(HardwareInformation.ProcessorName.ToString());
                s_trace.TraceInformation(HardwareInformation.ProcessorDescription.ToString());
                // The loops index parallel lists by the count of the first list in each group. For
                // example, three video controller names require at least three driver dates and
                // three driver versions.
                for (int i = 0; i < HardwareInformation.VideoControllerName.Count; i++)
                {
                    s_trace.TraceInformation(HardwareInformation.VideoControllerName[i].ToString());
                    s_trace.TraceInformation(HardwareInformation.VideoControllerDriverDate[i].ToString());
                    s_trace.TraceInformation(HardwareInformation.VideoControllerDriverVersion[i].ToString());
                }
                // A console logs serial numbers, memory, network adapters, motherboard and BIOS
                // details. A PC logs only the OS version and each memory module's manufacturer and
                // capacity.
                if (TempestUtils.ProcessUtil.IsOnAConsole)
                {
                    s_trace.TraceInformation(HardwareInformation.ConsoleSerialNumber.ToString());
                    s_trace.TraceInformation(HardwareInformation.SsdSerialNumber.ToString());
                    s_trace.TraceInformation(HardwareInformation.SsdModel.ToString());
                    for (int i = 0; i < HardwareInformation.PhysicalMemoryManufacturer.Count; i++)
                    {
                        s_trace.TraceInformation(HardwareInformation.PhysicalMemoryManufacturer[i].ToString());
                        s_trace.TraceInformation(HardwareInformation.PhysicalMemorySerialNumber[i].ToString());
                        s_trace.TraceInformation(HardwareInformation.PhysicalMemoryCapacity[i].ToString());
                    }
                    for (int i = 0; i < HardwareInformation.NetworkAdapterManufacturer.Count; i++)
                    {
                        s_trace.TraceInformation(HardwareInformation.NetworkAdapterManufacturer[i].ToString());
                        s_trace.TraceInformation(HardwareInformation.NetworkAdapterName[i].ToString());
                        s_trace.TraceInformation(HardwareInformation.NetworkAdapterMacAddress[i].ToString());
                    }
                    s_trace.TraceInformation(HardwareInformation.MotherboardManufacturer.ToString());
                    s_trace.TraceInformation(HardwareInformation.MotherboardProduct.ToString());
                    s_trace.TraceInformation(HardwareInformation.BiosManufacturer.ToString());
                    s_trace.TraceInformation(HardwareInformation.BiosVersion.ToString());
                    s_trace.TraceInformation(HardwareInformation.BiosReleaseDate.ToString());
                }
                else
                {
                    s_trace.TraceInformation($"OS: {UtilsLib.ProcessUtil.OSVersion}");
                    for (int i = 0; i < HardwareInformation.PhysicalMemoryManufacturer.Count; i++)
                    {
                        s_trace.TraceInformation(HardwareInformation.PhysicalMemoryManufacturer[i].ToString());
                        s_trace.TraceInformation(HardwareInformation.PhysicalMemoryCapacity[i].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// The component type is mandatory and its absence throws. Making this process discoverable
        /// is a separate later step, MakeDiscoverable.
        /// </summary>
        private void StartNetworkDatabaseDiscovery(InitParameters parameters)
        {
            NetworkComponentType networkComponentType;
            if (!parameters.TryGetParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", out networkComponentType))
            {
                throw new ArgumentException("Could not get parameter: StartNetworkDatabaseDiscovery.NetworkComponentType");
            }

            NetworkDatabase.Instance.StartDiscovering(networkComponentType);
        }

        private static void RegisterForSystemTimeChanges(InitParameters parameters)
        {
            // TimeChanged fires when the system clock is changed, and the handler drops cached
            // time and culture data.
            SystemEvents.TimeChanged += OnSystemTimeChanged;
        }

        private static void OnSystemTimeChanged(object sender, EventArgs e)
        {
            // TimeZoneInfo.ClearCachedData discards cached time zone data, and
            // CultureInfo.ClearCachedData discards cached culture settings, so later conversions
            // reread the current system values instead of stale ones.
            TimeZoneInfo.ClearCachedData();
            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
        }


        /// <summary>
        /// Does nothing unless the process was started via SSS. In that case AppName and HasGui are
        /// both required and each throws if missing. The close callback is passed before the
        /// begin-close callback.
        /// </summary>
        private void RegisterWithSystemStartSequencer(InitParameters parameters)
        {
            if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                string appName;
                if (!parameters.TryGetParameter("RegisterWithSystemStartSequencer.AppName", out appName))
                {
                    throw new ArgumentException("Could not get parameter: RegisterWithSystemStartSequencer.AppName");
                }
                bool hasGui;
                if (!parameters.TryGetParameter("RegisterWithSystemStartSequencer.HasGui", out hasGui))
                {
                    throw new ArgumentException("Could not get parameter: RegisterWithSystemStartSequencer.HasGui");
                }
                SystemStartSequencerClient.Instance.Load(appName, hasGui, OnSssClose, OnSssBeginClose);
            }
        }

        protected void SetSystemTimerResolution(InitParameters parameters)
        {
            // Requests a 1 ms Windows timer resolution. This step is protected and not in the
            // Begin section, so a derived class must schedule it.
            WindowsTimers.SetWindowsTimerResolution(1);
        }

        /// <summary>
        /// Body of the interpreter thread. It registers itself with ThreadManager; the cast picks
        /// the string overload for the null argument. It then enters the interpreter loop with the
        /// process's command-line arguments.
        /// </summary>
        private static void RunCmdInterp()
        {
            ThreadManager.Add((string)null);
            Singleton<Interp>.Instance.CmdInterpLoop(Environment.GetCommandLineArgs(), "-B");
        }

        protected void StartCmdInterp(InitParameters parameters)
        {
            // IsBackground keeps this thread from holding the process open at exit. It is added to
            // ThreadManager before Start so it is listed before it runs.
            var cmdInterpThread = new Thread(RunCmdInterp) {Name = "Command Interpreter", IsBackground = true};
            ThreadManager.Add(cmdInterpThread);
            cmdInterpThread.Start();
        }

        protected void AddCommonCommands(InitParameters parameters)
        {
            ListThreads.AddCommands();
            ListQueues.AddCommands();
            ProfilingInit.AddCommands();
            AddInitialisationCommands();
            WmiQueryCommands.AddCommands();
            // The built command set is added to the interpreter's current level after the
            // individual AddCommands calls above.
            Singleton<Interp>.Instance.CurrentLevel.AddCmd(CommandsBuilder.Build());
        }

        protected void InitialiseAssigner(InitParameters parameters)
        {
            Assigner = CreateAssigner(parameters);
        }

        /// <summary>
        /// The base version always throws NotImplementedException, so any derived class whose init
        /// order includes InitialiseAssigner must override this.
        /// </summary>
        protected virtual Assigner CreateAssigner(InitParameters parameters)
        {
            throw new NotImplementedException("This method must be provided by a derived class.");
        }

        protected void EndInitialisation(InitParameters parameters)
        {
            // Pairs with InformBeginInit in StartInitialisation, so it belongs at the end of the
            // derived init order.
            UtilsLib.LifetimeManagement.InformEndInit();
        }

        protected void SaveIniFiles(InitParameters parameters)
        {
            IniFileManager.SaveIniFiles();
        }

        protected void ForceGc2(InitParameters parameters)
        {
            GarbageTest.ForceGc2("TempestApp.Initialisation", true);
        }

        protected void StartThreadTest(InitParameters parameters)
        {
            // The ThreadTest instance is kept only in this local. Its messages are forwarded to
            // the status bar as long-duration debug error messages.
            var threadTest = new ThreadTest(80, true);
            threadTest.ThreadTestMessageCallback += (s, e) =>
            {
                StatusBarLib.StatusBar.SendMessage(new NetworkTypes.DebugErrorMsgEventArgs(e.Message, MsgAssignerArgs.StatusMessageDuration.Long));
            };
        }

        /// <summary>
        /// Each setting is optional and has a default when absent. Maximum and high use default to
        /// long.MaxValue, normal use to 0, the GC trace delta to 100L*1024*1024 = 104,857,600, and
        /// the physical trace delta to 25L*1024*1024 = 26,214,400.
        /// </summary>
        protected void StartGarbageTest(InitParameters parameters)
        {
            long maximumMemoryUse;
            if (!parameters.TryGetParameter("GarbageTest.MaximumMemoryUse", out maximumMemoryUse))
            {
                maximumMemoryUse = long.MaxValue;
            }
            long highMemoryUse;
            if (!parameters.TryGetParameter("GarbageTest.HighMemoryUse", out highMemoryUse))
            {
                highMemoryUse = long.MaxValue;
            }
            long normalMemoryUse;
            if (!parameters.TryGetParameter("GarbageTest.NormalMemoryUse", out normalMemoryUse))
            {
                normalMemoryUse = 0L;
            }
            long gcMemoryTraceDelta;
            if (!parameters.TryGetParameter("GarbageTest.GcMemoryTraceDelta", out gcMemoryTraceDelta))
            {
                gcMemoryTraceDelta = 100L * 1024L * 1024L;
            }
            long physicalMemoryTraceDelta;
            if (!parameters.TryGetParameter("GarbageTest.PhysicalMemoryTraceDelta", out physicalMemoryTraceDelta))
            {
                physicalMemoryTraceDelta = 25L * 1024L * 1024L;
            }

            // GarbageTestMessageCallback is subscribed before the GarbageTest is constructed, so
            // messages raised from then on reach the status bar.
            GarbageTest.GarbageTestMessageCallback += (s, e) =>
            {
                StatusBarLib.StatusBar.SendMessage(new NetworkTypes.DebugErrorMsgEventArgs(e.Message, MsgAssignerArgs.StatusMessageDuration.Long));
            };

#pragma warning disable 168
            // The constructor takes the physical memory delta before the GC delta, which is the
            // reverse of the order in which they are read above. Warning 168 (variable declared
            // but not used) is suppressed around this line.
            var garbageTest = new GarbageTest(maximumMemoryUse, highMemoryUse, normalMemoryUse, physicalMemoryTraceDelta, gcMemoryTraceDelta);
#pragma warning restore 168
        }

        protected void OpenAssignerService(InitParameters parameters)
        {
            // The `as` cast yields null both when Assigner is null and when it is not a
            // ConnectedAssigner. Either case logs an error instead of throwing.
            ConnectedAssigner connectedAssigner = Assigner as ConnectedAssigner;
            if (connectedAssigner != null)
            {
                connectedAssigner.OpenService();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OpenAssignerService - cannot get Assigner");
            }
        }

        protected void MakeDiscoverable(InitParameters parameters)
        {
            NetworkDatabase.Instance.MakeDiscoverable();
        }

        /// <summary>
        /// A null Assigner skips the wait silently, a non-connected Assigner logs an error, and a
        /// ConnectedAssigner without clients skips the wait. Otherwise the wait reports progress
        /// from 86 to 95, which ends where WaitForProjectClientRestore begins.
        /// </summary>
        protected void WaitForAssignerClientsToConnect(InitParameters parameters)
        {
            if (Assigner != null)
            {
                ConnectedAssigner connectedAssigner = Assigner as ConnectedAssigner;
                if (connectedAssigner != null)
                {
                    if (connectedAssigner.HasClients)
                    {
                        List<ServerLocation> dontWaitForTheseAssignerClients;
                        // The TryGetParameter result is ignored, so the list passed on is whatever
                        // the out value is when the parameter is missing.
                        InitParameters.TryGetParameter("Assigner.DontWaitForTheseAssignerClients", out dontWaitForTheseAssignerClients);

                        var waitForAssignerWithProgress = new WaitForAssignerWithProgress(connectedAssigner, 86, 95, 90000, 30000, dontWaitForTheseAssignerClients);
                        waitForAssignerWithProgress.WaitWhilstSendingProgressToSssClient();
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "WaitForAssignerClientsToConnect - cannot get Assigner");
                }
            }
        }

        protected void WaitForProjectClientRestore(InitParameters parameters)
        {
            if (ProjectClient != null)
            {
                // Reports progress from 95 to 99 while the project client loads, continuing from
                // the assigner wait's range.
                var waitForProjectClient = new WaitForProjectClientLoadWithProgress(ProjectClient, 95, 99);
                waitForProjectClient.WaitWhilstSendingProgressToSssClient();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "WaitForProjectClientRestore - no IProjectClient");
            }
        }

        protected void InitTelnetAccessControl(InitParameters parameters)
        {
            // Receives whatever Assigner holds at this moment, which is null if InitialiseAssigner
            // has not yet run.
            new TelnetAccessControl(Assigner);
        }

        protected void InitGroupDebugging(InitParameters parameters)
        {
            // The group debugger singleton is only initialised when GroupDebugger.Enabled is true.
            if (GroupDebugger.Enabled)
            {
                Singleton<GroupDebugger>.Instance.Initialise();
            }
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            // Always logged as Critical. SetObserved is called only when unhandled exceptions
            // should not end the process. Otherwise the exception stays unobserved and the
            // runtime's own policy decides.
            s_trace.TraceEvent(TraceEventType.Critical, 0, "Unobserved Task exception: {0}", e.Exception);

            if (!UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
            {
                e.SetObserved();
            }
        }

        private static void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // A warning goes to the status bar and the exception is traced as Critical before
                // Handled is decided.
                StatusBarLib.StatusBar.SendMessage(new WarningMsgEventArgs("An unexpected event occurred.", MsgAssignerArgs.StatusMessageDuration.Long));

                s_trace.TraceEvent(TraceEventType.Critical, 0, "Unhandled Dispatcher exception: {0}", e.Exception);

                // For this single HResult the method returns early, leaving e.Handled untouched
                // instead of setting it from the termination setting.
                if (e.Exception.HResult == -2003303418)
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                // A failure inside the handler is traced. When unhandled exceptions should
                // terminate the process, the handler's own exception is rethrown; otherwise
                // execution falls through to mark the dispatcher exception handled.
                s_trace.TraceEvent(TraceEventType.Critical, 0, "Dispatcher_UnhandledException failed with: {0}", exception);

                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }

            // Handled is true only when unhandled exceptions should not terminate the process,
            // which lets the WPF dispatcher keep running.
            e.Handled = !UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess;
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // An AppDomain-level exception cannot be marked handled, so this handler only logs it
            // and can choose how the process exits.
            s_trace.TraceEvent(TraceEventType.Critical, 0, "Unhandled exception: {0}", e.ExceptionObject);

            // When the runtime is about to terminate and the setting says unhandled exceptions
            // should not terminate the process, Environment.Exit(1) ends it with exit code 1 at
            // this point.
            if (e.IsTerminating && !UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
            {
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Raised through SystemStartSequencerClient when SSS asks the process to begin closing.
        /// The progress handler is subscribed before InformBeginShuttingDown, so progress raised
        /// during begin-shutdown is forwarded to SSS.
        /// </summary>
        private void OnSssBeginClose()
        {
            s_trace.TraceEvent(TraceEventType.Critical, 0, "SSS BeginClose request.");
            ShutdownViaSssRequested = true;
            UtilsLib.LifetimeManagement.OnBeginShutDownProgressCombiner.ProgressChanged += OnBeginShutDownProgressChanged;
            UtilsLib.LifetimeManagement.InformBeginShuttingDown(ShutdownSource.Sss);
        }

        private void OnSssClose()
        {
            s_trace.TraceEvent(TraceEventType.Critical, 0, "SSS Close request.");
            // Unsubscribes before InformShuttingDown, so begin-shutdown progress stops being
            // forwarded once the final close has started.
            UtilsLib.LifetimeManagement.OnBeginShutDownProgressCombiner.ProgressChanged -= OnBeginShutDownProgressChanged;
            UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.Sss);
        }

        private static void OnBeginShutDownProgressChanged(object sender, ProgressEventArgs progressEventArgs)
        {
            // Passes each begin-shutdown progress percentage to SendCloseProgressIfStartedBySss.
            SystemStartSequencerClient.SendCloseProgressIfStartedBySss(progressEventArgs.PercentProgress);
        }
    }
}
