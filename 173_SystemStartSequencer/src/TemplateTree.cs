/*
 * Runs the application's startup as a single guarded instance, then a long ordered chain of named
 * steps through the shared InitTimer: console hiding, terminal commands, culture, exception hooks,
 * configuration, logging, network discovery, log housekeeping, a hidden main window, a memory
 * guard and splash screens. Splash windows sit in a locked list and are driven by the OnProgress
 * callback handed to the start sequencer. They close when progress reaches 100, when a timer tick
 * finds no progress since the last tick, or after five minutes. Screen add, remove and modify
 * events reshape that list on the dispatcher thread. Exit requests from the sequencer, the
 * SafeShutDown command and NavigateQueue all go through ExitOnDispatcherThread into Exit, which
 * blocks re-entry, waits for log output, shuts the application down and may power the machine off.
 * Exceeding the memory limit shuts down on Windows Embedded and restarts the process elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SolutionSite;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.TalbeVik.Platform;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkUtils.Platform;
using CultureInfo = System.Globalization.CultureInfo;
using Environment = System.Environment;
using WinTimerTest = PRIRORA.TalbeVik.Platform.WinTimerTest;
using ConsoleProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using PlatformProcessUtil = PRIRORA.UtilsLib.Platform.ProcessUtil;
using PlatformLifetimeManagement = PRIRORA.UtilsLib.Platform.LifetimeManagement;
using Rectangle = System.Drawing.Rectangle;

using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Console = System.Console;
using Thread = System.Threading.Thread;

namespace SystemStartSequencer
{
    /// <summary>
    /// Logic
    /// </summary>
    class TemplateTree
    {
        /// <summary> Lock to stop multiple instances of this program executing simultaneously </summary>
        private Mutex singleInstanceMutex;

        /// <summary>
        /// Shared by every startup step: each Init call passes a step name and an action, and the
        /// same instance is shown later by the SHOWinit terminal command through ShowInit.
        /// </summary>
        private static readonly InitTimer initTimer;
        /// <summary>
        /// Static so background threads, the log trimming task and the exception handlers can all
        /// log; it is started by the "Start Severity" step and ended as the last act of Exit.
        /// </summary>
        private static readonly SeverityTraceSource traceSource;
        /// <summary>
        /// Random hex tag for this process, e.g. Next() returning 255 gives "0x000000ff"; it
        /// appears in both the starting and exiting event log entries so the two can be matched.
        /// </summary>
        private static readonly string instanceId;

        /// <summary> Size the log file chunks are trimmed down to </summary>
        private const long MaximumLogChunkSize = 10L * 1024 * 1024;

        /// <summary> Interval in milliseconds between splash screen progress checks </summary>
        private const int ProgressCheckInterval = 60000;

        /// <summary>
        /// Last percentage passed to OnProgress; while it is below 100 every screen gets a splash
        /// window, and from 100 on only the primary screen does (or every screen on Windows
        /// Embedded).
        /// </summary>
        private int progress;
        /// <summary>
        /// Set on entry to Exit so repeated or overlapping exit requests return early; reset only
        /// when the user declines the confirmation.
        /// </summary>
        private bool exiting;
        /// <summary>
        /// Ensures InsertAspect is called at most once even if Exit runs its shutdown path more
        /// than once.
        /// </summary>
        private bool shutdownRequested;
        /// <summary>
        /// Set by every OnProgress call and cleared on every progress timer tick, so a tick that
        /// finds it false means no progress arrived during the whole interval.
        /// </summary>
        private bool progressUpdated;
        /// <summary>
        /// Set at the top of CloneReference; the base for the five minute splash timeout and for
        /// the elapsed times written to the log.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// Every read and write of this list takes a lock on the list itself, and windows are
        /// removed from it as they are closed.
        /// </summary>
        private readonly List<CommandTable> splashWindows = new List<CommandTable>();
        /// <summary>
        /// Five minutes from startTime, after which the next progress timer tick closes the splash
        /// screens even if progress is still arriving.
        /// </summary>
        private readonly TimeSpan splashTimeout = new TimeSpan(0, 5, 0);

        /// <summary>
        /// Initialise this class
        /// </summary>
        static TemplateTree()
        {
            // Static fields are set before any instance exists, so the trace source and timer are
            // ready before CloneReference first uses them.
            initTimer   = new InitTimer();
            traceSource = new SeverityTraceSource("SystemStartSequencer.App", SourceLevels.All);
            instanceId  = $"0x{new Random().Next():x8}";
            // ListThreads is initialised here, well before its commands are added in the "Add
            // Thread Commands" step.
            ListThreads.Init();
        }

        /// <summary>
        ///  Run the start up steps and show the splash screens
        /// </summary>
        public void CloneReference(StartupEventArgs startupArgs)
        {
            // Decides where a startup failure is reported: to the console before the trace source
            // has begun, to the trace afterwards.
            bool traceStarted = false;
            try
            {
                startTime = DateTime.Now;
                // initiallyOwned is true, so the first process holds the mutex from here on; the
                // Global\ prefix puts the name in the machine-wide namespace so it is seen across
                // sessions. createdNew is false when another process already created it.
                singleInstanceMutex = new Mutex(true, @"Global\ExampleVendor_SystemStartSequencer", out bool createdNew);
                if (! createdNew)
                {
                    Console.WriteLine(@"Another instance of related software is running.");
                    MessageBox.Show(@"Another instance of related software is running.", @"Example Vendor");
                    // A second instance ends here without running any startup steps.
                    Application.Current.Shutdown();
                    return;
                }

                // Sometimes we're run from a console which exits immediately - delay this a bit.
                if (ConsoleProcessUtil.IsOnAConsole)
                {
                    // Pauses one second when on a console, then bails out if the session is ending
                    // so no startup work runs during log off or power off.
                    Thread.Sleep(1000);

                    // If powering off / logging out, stop now.
                    if (PlatformLifetimeManagement.SessionIsEnding)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                }

                // Progress reporting is set up before the first Init so every later step is
                // reported through the trace source.
                initTimer.ShowProgress(traceSource);

                // The startup arguments are captured in the lambda; only an exact "-h" hides the
                // console.
                initTimer.Init("Check For Hidden Flag", () => HideConsoleIfRequested(startupArgs.Args));

                // Commands are registered before the command interpreter thread starts in the
                // later "Start Cmd Interp" step.
                initTimer.Init("Add Terminal Commands", AddTerminalCommands);

                initTimer.Init("Set Culture", () =>
                                              {
                                                  // Setting CurrentCulture affects only the thread
                                                  // running this step; threads and tasks started later
                                                  // keep their own culture.
                                                  Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                                              });

                initTimer.Init("Register For Unhandled Exceptions", () =>
                                                                    {
                                                                        // Both handlers are attached early so failures on
                                                                        // other threads during the remaining steps are
                                                                        // logged rather than lost.
                                                                        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                                                                        TaskScheduler.UnobservedTaskException      += OnUnobservedTaskException;
                                                                    });

                // The XML configuration is read here, before CreateSplashScreens reads
                // ArgumentXElements from the same singleton.
                initTimer.Init("Read XML configuration", Singleton<FunctionAttribute>.Instance.PrintActivity);
                initTimer.Init("Init From Product Platform", DirectoryList.ReduceBitmap);
                initTimer.Init("Loading screen configuration if provided ", NodeTable.ReduceBitmap);

                initTimer.Init("Telnet & Severity", () =>
                                                    {
                                                        // Passes the development mode flag and port 2330 to
                                                        // the telnet and severity setup.
                                                        TelnetAndSeverityInit.InitTelnetAndSeverity("SystemStartSequencer", ProcessUtil.IsInDevelopmentMode, 2330, false);
                                                    });

                initTimer.Init("Start Severity", () =>
                                                 {
                                                     // The trace source begins with the system
                                                     // information string; if this step throws,
                                                     // traceStarted stays false and the failure goes to
                                                     // the console.
                                                     traceSource.Begin(ConsoleProcessUtil.GetSystemInformationString());
                                                 });

                // From here on, failures in later steps are logged through traceSource at
                // Critical.
                traceStarted = true;

                initTimer.Init("Log Windows Event", () =>
                                                    {
                                                        LogWindowsEvent($"SSS with ID {instanceId} starting");
                                                    });

                // Administrator status and, on Windows Embedded, its version are logged once the
                // trace is running.
                traceSource.TraceEvent(TraceEventType.Information, 0, "Running as admin: {0}", PlatformProcessUtil.IsAdministrator() ? "True" : "False");
                if (PlatformProcessUtil.IsRunningOnWindowsEmbedded)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Windows Embedded version: {0}", ConsoleProcessUtil.WindowsEmbeddedVersion(traceSource));
                }

                initTimer.Init(@"Test Windows Timer Consistency", () =>
                                                                  {
                                                                      // 0.2 is passed as the allowed tolerance, which the
                                                                      // inline comment gives as 20%.
                                                                      WinTimerTest wintimerTest = new WinTimerTest(.2); // 20%
                                                                      wintimerTest.RunTestAsync();
                                                                  });

                initTimer.Init("Detect Adapters", () =>
                                                  {
                                                      // Only local adapters are detected here, before
                                                      // network database discovery starts in the next
                                                      // step.
                                                      Singleton<NetworkAdapters>.Instance.DetectAdapters(DetectionScope.LocalOnly, false, false, false);
                                                  });

                initTimer.Init("Start Network Database Discovery", () =>
                                                                   {
                                                                       NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.All);
                                                                   });
                // The full command line is logged for diagnosis.
                traceSource.TraceEvent(TraceEventType.Information, 0, "System Start Sequencer starting with command line {0}", Environment.CommandLine);

                initTimer.Init("Archive Logs", () =>
                                               {
                                                   // The archive limit depends on where the process
                                                   // runs: 10 GiB (10,737,418,240 bytes) on a console,
                                                   // otherwise 128 MiB (134,217,728 bytes).
                                                   LogFileArchiver.ArchiveLogs(ConsoleProcessUtil.IsOnAConsole ? 10L * 1024 * 1024 * 1024 : 128L * 1024 * 1024);
                                               });
                initTimer.Init("File Size Monitor", () =>
                                                    {
                                                        // Watches the current log directory for files
                                                        // matching IsDeletableLogFile against the 10 MiB
                                                        // MaximumLogChunkSize, with PublishDisk as the
                                                        // callback that starts TrimOldLogFiles.
                                                        Singleton<FileSizeMonitor>.Instance.StartMonitoringDirectory(SystemFilePaths.CurrentLogFileDir, IsDeletableLogFile, MaximumLogChunkSize,
                                                                                                                PublishDisk);
                                                    });

                initTimer.Init("Start Cmd Interp", () =>
                                                   {
                                                       // A background thread does not keep the process
                                                       // alive, so the interpreter loop cannot block the
                                                       // process from ending once the application shuts
                                                       // down.
                                                       Thread t = new Thread(CommandInterpreterLoop) {Name = "Command Interpreter", IsBackground = true};
                                                       // The thread is registered with ThreadManager before
                                                       // it starts.
                                                       ThreadManager.Add(t);
                                                       t.Start();
                                                   });

                initTimer.Init("Add Main Thread To ThreadManager", () =>
                                                                   {
                                                                       // Registers the current thread; the string cast
                                                                       // selects the string overload for a null argument,
                                                                       // and the thread is then named "Main".
                                                                       ThreadManager.Add((string)null);
                                                                       Thread.CurrentThread.Name = "Main";
                                                                   });

                initTimer.Init("Add Thread Commands", () =>
                                                      {
                                                          // Thread-related terminal commands are added now
                                                          // that ThreadManager has the main and interpreter
                                                          // threads.
                                                          ListThreads.AddCommands();
                                                      });

                // ThreadTest is constructed only for whatever its constructor does; the instance
                // is not kept.
                initTimer.Init("Thread Test", () =>
                                              {
                                                  // ReSharper disable once UnusedVariable
                                                  ThreadTest threadTest = new ThreadTest(0, true);
                                              });

                // Must come before the splash screens: splash windows take MainWindow as their
                // Owner, and OnProgress, Exit and RestartToFreeMemory all refuse to act while
                // MainWindow is null.
                initTimer.Init(@"Create Main Window", CreateMainWindow);

                // Forces a garbage collection before the memory guard below is set up.
                initTimer.Init("Force GC2", () => { GarbageTest.ForceGc2("Init", true); });

                initTimer.Init("Garbage Test", () =>
                                               {
                                                   // Last resort memory usage protection
                                                   const long maximumMemoryUse = 400L * 1024 * 1024;
                                                   // The limits passed to GarbageTest are 400 MiB
                                                   // maximum, 350 MiB threshold (367,001,600 bytes), 25
                                                   // MiB growth and 100 MiB growth warning.
                                                   const long threshold        = 350L * 1024 * 1024;
                                                   // 85% of the threshold: 367,001,600 × 0.85 =
                                                   // 311,951,360 bytes, about 297.5 MiB.
                                                   const long warning          = (long)(threshold * 0.85);
                                                   const long growth           = 25L * 1024 * 1024;
                                                   const long growthWarning    = 100L * 1024 * 1024;
                                                   // ReSharper disable once UnusedVariable
                                                   GarbageTest garbageCheck = new GarbageTest(maximumMemoryUse, threshold, warning, growth, growthWarning);

                                                   // The subscription is on a static event, so
                                                   // OnMaximumMemoryUseExceeded is called however the
                                                   // GarbageTest instance is raised.
                                                   GarbageTest.MaximumMemoryUseExceeded += OnMaximumMemoryUseExceeded;
                                               });

                initTimer.Init(@"Make Discoverable", () =>
                                                     {
                                                         // The handler is attached before MakeDiscoverable so
                                                         // a NowDiscoverable event raised during that call is
                                                         // not missed.
                                                         NetworkDatabase.Instance.NowDiscoverable += OnNowDiscoverable;
                                                         NetworkDatabase.Instance.MakeDiscoverable();
                                                     });

                initTimer.Init("Add ShowInit Command", () =>
                                                       {
                                                           // Registers SHOWinit, which calls ShowInit to
                                                           // display the init timings.
                                                           Singleton<Interp>.Instance.AddCmd(new Cmd("SHOWinit", "Show how long init took", ShowInit));
                                                       });

                // Runs after the main window exists and after configuration has been read, both of
                // which CreateSplashScreens depends on.
                initTimer.Init("Set Up Splash Screens", CreateSplashScreens);

                /* Move mouse to bottom left of (primary?) screen */
                initTimer.Init("Move Mouse To Bottom Left", MoveMouseToBottomLeft);

                // Hands OnProgress to the start sequencer; splash windows already exist at this
                // point, so the first progress report reaches them.
                initTimer.Init("Init Start Sequencer", InitStartSequencer);

                // OnScreenAdded is attached here for the whole run and is separate from
                // OnScreenConfigurationChanged, which handles only the splash windows.
                initTimer.Init("Register for Screen Changes", () => { ScreenConfiguration.Instance.OnScreenChanged += OnScreenAdded; });

                // Reached only if every step above succeeded.
                traceSource.StatupComplete(startTime);
            }
            catch (Exception e)
            {
                // Any step that throws stops the remaining steps, and the application then shuts
                // down.
                if (traceStarted)
                {
                    traceSource.TraceEvent(TraceEventType.Critical, 0, "Failed to start with exception: {0}", e);
                }
                else
                {
                    Console.WriteLine(@"Failed to start with exception: {0}", e);
                }

                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// On a screen Add only, asks the start sequencer to rebuild with a fresh PartitionStream
        /// around OnProgress, so progress from that pass also drives the splash windows; exceptions
        /// are logged, not rethrown.
        /// </summary>
        private void OnScreenAdded(ScreenSettings screenInfo, ScreenOperation operation)
        {
            if (operation == ScreenOperation.Add)
            {
                try
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, @"Screen Changed: Rechecking if applications should be started");
                    SolutionSite.DeleteOptions.RebuildConnection(new PartitionStream(OnProgress));
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, @"Screen Changed: exception: " + e);
                }
            }
        }

        /// <summary>
        /// Hide the console if requested on the command line
        /// </summary>
        /// <param name="args"></param>
        private void HideConsoleIfRequested(string[] args)
        {
            // The match is exact and case-sensitive, so "-H" or "/h" does not hide the console.
            if (args.Any(a => a == @"-h"))
            {
                // Has an effect only when the running application is a PaneScope; otherwise
                // nothing is hidden.
                if (Application.Current is PaneScope theApp)
                {
                    theApp.GenerateClient.Visible = false;
                }
            }
        }

        /// <summary>
        /// Move the mouse to the bottom left of the primary screen.
        /// </summary>
        private void MoveMouseToBottomLeft()
        {
            // Only a console session moves the cursor; the position is logged first and then
            // applied to the primary screen's left and bottom bounds.
            if (ConsoleProcessUtil.IsOnAConsole)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, $@"Moving mouse cursor to bottom left of screen: " +
                                                               $@"System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left: {System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left} " +
                                                               $@"System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom: {System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom} ");
                Win32API.SetCursorPos(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom);
            }
        }

        /// <summary>
        /// Create splash screens across any and all screens.
        /// </summary>
        private void CreateSplashScreens()
        {
            // True only when some attribute directly on one of ArgumentXElements is named
            // SplashScreen with the exact value "false"; values such as "False" leave splash
            // screens on.
            bool splashScreensDisabled;

            if (Singleton<FunctionAttribute>.Instance.ArgumentXElements != null)
            {
                splashScreensDisabled = Singleton<FunctionAttribute>.Instance.ArgumentXElements.SelectMany(x => x.Attributes())
                                                                     .Select(attr => new { root = attr.Parent, attribute = attr })
                                                                     .Where(x => x.attribute.Name == @"SplashScreen" && x.attribute.Value == @"false")
                                                                     .Select(x => x.attribute)
                                                                     .Any();
            }
            else
            {
                // A missing args section is logged as an error and splash screens are shown by
                // default.
                traceSource.TraceEvent(TraceEventType.Error, 0,
                                   $"ArgumentXElements is null - maybe no <args> in the SSS config? Defaulting to showing splash screens.");
                splashScreensDisabled = false;
            }

            // Show splash screens unless they are configured off.
            if (! splashScreensDisabled)
            {
                // Screen change tracking for splash windows is attached only when splash screens
                // are enabled; it is detached by the timer tick or by OnProgress at 100.
                ScreenConfiguration.Instance.OnScreenChanged += OnScreenConfigurationChanged;

                foreach (ScreenSettings screen in ScreenConfiguration.Instance.GetScreens())
                {
                    // At this point progress is normally still 0, so every screen qualifies.
                    if (ShowSplashScreen(screen))
                    {
                        CommandTable window = MakeSplashWindow(screen);
                        window.Show();

                        // The window is shown before it is added to the list.
                        lock (splashWindows)
                        {
                            splashWindows.Add(window);
                        }
                    }
                }
            }

            // The timer is created whether or not splash screens are on; a Windows Forms timer
            // raises Tick on the thread that created it, here the dispatcher thread, so the
            // handler can touch windows directly.
            System.Windows.Forms.Timer progressTimer = new System.Windows.Forms.Timer {Interval = ProgressCheckInterval};
            progressTimer.Tick += (sender, args) =>
                                  {
                                      // Example: a report arrives at 30 s, so the 60 s tick sees
                                      // progressUpdated true and only clears it; with no report
                                      // before the 120 s tick, that tick closes the splash
                                      // screens. Once either condition holds the timer stops for
                                      // good, even if no windows were open.
                                      if (! progressUpdated || HasTimedOut())
                                      {
                                          progressTimer.Stop();
                                          ScreenConfiguration.Instance.OnScreenChanged -= OnScreenConfigurationChanged;
                                          bool anySplashWindow;
                                          lock (splashWindows)
                                          {
                                              anySplashWindow = splashWindows.Any();
                                          }
                                          if (anySplashWindow)
                                          {
                                              traceSource.TraceEvent(TraceEventType.Warning, 0, "Closing splash screens due to {0}", HasTimedOut() ? "timeout" : "progress inactivity.");
                                              CloseSplashScreens();
                                          }
                                      }

                                      // Cleared on every tick, including the final one, so the
                                      // next interval starts from no progress seen.
                                      progressUpdated = false;
                                  };
            progressTimer.Start();
        }

        /// <summary>
        /// Should we show a splash screen on it?
        /// </summary>
        /// <param name="screenInfo"></param>
        /// <returns></returns>
        private bool ShowSplashScreen(ScreenSettings screenInfo)
        {
            // Example: progress 40 gives true for every screen; progress 100 on a non-primary
            // screen gives false unless running on Windows Embedded.
            return progress < 100 || PlatformProcessUtil.IsRunningOnWindowsEmbedded || screenInfo.Primary;
        }

        /// <summary>
        /// On Windows Embedded returns the whole screen. Otherwise the splash is centred in
        /// SystemParameters.WorkArea, the primary display's work area, so screenInfo is used only
        /// in the embedded case.
        /// </summary>
        private static Rectangle WindowInset(ScreenSettings screenInfo)
        {
            // If actually running on windows embedded; splash screen should cover the whole screen.
            if (PlatformProcessUtil.IsRunningOnWindowsEmbedded)
            {
                return screenInfo.Bounds;
            }

            int width = (int)System.Windows.SystemParameters.WorkArea.Width;
            int height = (int)System.Windows.SystemParameters.WorkArea.Height;

            // Otherwise shrink/position the splash screen
            int splashWidth = (int)(width / 2.4);
            // Example: a 1920×1040 work area gives width (int)(1920/2.4)=800 and height
            // (int)(1040/2.4)=433.
            int splashHeight = (int)(height / 2.4);
            // Continuing the example, top = (1040-433)/2 = 303 with integer division.
            int splashTop = (height - splashHeight) / 2;

            // Left = (1920-800)/2 = 560, giving Rectangle(560, 303, 800, 433).
            return new Rectangle((width - splashWidth) / 2, splashTop, splashWidth, splashHeight);
        }

        /// <summary>
        /// Respond to changes in screen configuration
        /// </summary>
        /// <param name="screenInfo"></param>
        /// <param name="operation"></param>
        private void OnScreenConfigurationChanged(ScreenSettings screenInfo, ScreenOperation operation)
        {
            // Screen events may arrive on any thread; the call is re-posted asynchronously to the
            // dispatcher and returns, and the re-posted call then passes CheckAccess and does the
            // work.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { OnScreenConfigurationChanged(screenInfo, operation); }));
                return;
            }

            // Every operation is logged before it is applied.
            traceSource.TraceEvent(TraceEventType.Information, 0, $@"Screen configuration changed. {operation}");

            // The lock is held for the whole switch, so progress updates and closes cannot
            // interleave with a screen change.
            lock (splashWindows)
            {
                // The matching windows are copied to an array by ToArray before the switch, so the
                // Remove case can take windows out of splashWindows while looping over the copy.
                try
                {
                    // Find any existing windows on the changed screen
                    var existingWindows = splashWindows.Where(d => d.ScreenDeviceId == screenInfo.DeviceId).ToArray();

                    switch (operation)
                    {
                        case ScreenOperation.Add:
                        {
                            // A newly added screen gets a window only if ShowSplashScreen allows
                            // it at the current progress.
                            if (ShowSplashScreen(screenInfo))
                            {
                                CommandTable window = MakeSplashWindow(screenInfo);
                                window.Show();
                                // A window created late has missed earlier updates, so it is given
                                // the current progress straight away.
                                window.CloneReference(progress);

                                splashWindows.Add(window);
                            }

                            break;
                        }
                        case ScreenOperation.Remove:
                        {
                            // Close any splash windows on screen
                            foreach (CommandTable window in existingWindows)
                            {
                                // Each window is closed and then dropped from the list so later
                                // updates skip it.
                                window.Close();
                                splashWindows.Remove(window);
                            }

                            break;
                        }
                        case ScreenOperation.Modify:
                        {
                            foreach (CommandTable window in existingWindows)
                            {
                                // The inset is recomputed for each window on the modified screen
                                // and applied through DeleteOptions.
                                Rectangle windowInset = WindowInset(screenInfo);
                                window.DeleteOptions(windowInset);
                            }

                            break;
                        }
                        default:
                            // Unknown operations are only logged; no window changes.
                            traceSource.TraceEvent(TraceEventType.Warning, 0, $@"Unknown screen operation {operation}");
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception inside the lock is logged and swallowed, so one failed change
                    // does not stop later screen events.
                    traceSource.TraceEvent(TraceEventType.Error, 0, $@"Exception during screen configuration change: {e}");
                }
            }
        }

        private CommandTable MakeSplashWindow(ScreenSettings screenInfo)
        {
            // The rectangle comes from WindowInset and is passed to the CommandTable constructor.
            Rectangle windowInset = WindowInset(screenInfo);
            // Manual startup location stops WPF from choosing the position itself; Owner must
            // already be set, which the "Create Main Window" step ensures, and owned WPF windows
            // close when their owner closes.
            CommandTable window = new CommandTable(traceSource, screenInfo, windowInset)
                                  {
                                      WindowStartupLocation = WindowStartupLocation.Manual,
                                      ShowInTaskbar = false,
                                      Owner = Application.Current.MainWindow
                                  };
            return window;
        }

        /// <summary>
        /// Shut down or restart when too much memory is in use
        /// </summary>
        private void OnMaximumMemoryUseExceeded(object sender, EventArgs e)
        {
            // Windows Embedded only shuts down; elsewhere the process restarts. Both run
            // synchronously on the dispatcher at Send priority, so the raising thread waits until
            // they finish.
            if(PlatformProcessUtil.IsRunningOnWindowsEmbedded)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                                 {
                                                                     // Without a main window nothing is shut down and an
                                                                     // error is logged.
                                                                     if (Application.Current.MainWindow != null)
                                                                     {
                                                                         traceSource.TraceEvent(TraceEventType.Error, 0, "Maximum memory use exceeded - requesting a restart.");
                                                                         Application.Current.Shutdown();
                                                                     }
                                                                     else
                                                                     {
                                                                         traceSource.TraceEvent(TraceEventType.Error, 0, "OnMaximumMemoryUseExceeded: Failed to shutdown SSS as App.MainWindow == null");
                                                                     }
                                                                 }), System.Windows.Threading.DispatcherPriority.Send);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(RestartToFreeMemory), System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Pass on our information endpoint once this computer is discoverable on the network.
        /// </summary>
        private static void OnNowDiscoverable(object sender, NowDiscoverableEventArgs e)
        {
            // Passes the local information endpoint from the event to the start sequencer.
            SolutionSite.DeleteOptions.IncreaseMemory(e.LocalInformationEndpoint);
        }

        /// <summary>
        /// Should we delete this file according to our storage rules?
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private static bool IsDeletableLogFile(FileInfo file)
        {
            // The extension check is exact and case-sensitive, so ".ZIP" files are never
            // deletable.
            if (!file.Extension.Equals(@".zip"))
            {
                return false;
            }

            // Example: "Main_Cont3.zip" and "SyslogMessages.zip" are deletable; "Main.zip" and
            // "Main_Cont3.log" are not.
            bool continuation = file.Name.Contains("_Cont");
            bool syslog       = file.Name.StartsWith(@"SyslogMessages");

            return continuation || syslog;
        }

        /// <summary>
        /// Trim the SSS log files down in the background when the log directory is over capacity.
        /// </summary>
        private static void PublishDisk(object sender, EventArgs e)
        {
            // Trimming is pushed to the thread pool so the FileSizeMonitor callback returns at
            // once.
            Task.Run(() => TrimOldLogFiles());
        }

        private static void TrimOldLogFiles()
        {
            try
            {
                // The debug name set here is cleared in the finally block whatever happens.
                ThreadManager.AddAndSetDebugName(@"TrimOldLogFiles");

                DirectoryInfo dir = new DirectoryInfo(SystemFilePaths.CurrentLogFileDir);
                // A missing directory means nothing is done and nothing is logged.
                if (dir.Exists)
                {
                    // Only files matching IsDeletableLogFile are candidates; other files in the
                    // directory are never deleted here.
                    List<FileInfo> deletableFiles = dir.EnumerateFiles().Where(IsDeletableLogFile).ToList();
                    if (deletableFiles.Count > 0)
                    {
                        // The summed length of the candidates is converted to on-disk size and
                        // compared with MaximumLogChunkSize.
                        long dirLength = FileSizeUtils.FileLengthToDiskSize(deletableFiles.Sum(d => d.Length));
                        traceSource.TraceInformation(@"Total log file chunk size is now {0} B. Deleting oldest chunks.", dirLength);
                        // Oldest creation time first, so the oldest chunks go first.
                        deletableFiles.Sort((a, b) => a.CreationTime.CompareTo(b.CreationTime));

                        int i;
                        // Example, taking disk size as equal to length: chunks of 6, 5 and 4 MiB
                        // total 15 MiB over the 10 MiB limit; deleting the 6 MiB file leaves 9
                        // MiB, the loop stops and i is 1.
                        for (i = 0; dirLength > MaximumLogChunkSize && i < deletableFiles.Count; ++i)
                        {
                            long size2 = FileSizeUtils.FileLengthToDiskSize(deletableFiles[i].Length);
                            try
                            {
                                traceSource.TraceInformation(@"Deleting log file chunk {0}", deletableFiles[i].Name);
                                deletableFiles[i].Delete();
                            }
                            catch (Exception e)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, @"TrimOldLogFiles: Cannot delete file {0} with: {1}.", deletableFiles[i].Name, e);
                            }
                            // The size is subtracted even when the delete failed, so a failed file
                            // still counts in i and lowers the running total.
                            dirLength -= size2;
                        }
                        // i is 0 only when the total was already at or below the limit, in which
                        // case the warning below is logged.
                        if (i > 0)
                        {
                            traceSource.TraceInformation("Deleted {0} log file chunk(s). Size is now {1} B.", i, dirLength);
                        }
                        else
                        {
                            traceSource.TraceEvent(TraceEventType.Warning, 0, @"Unable to delete any log file chunks. Size is {0} B.", dirLength);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any other failure, such as enumeration errors, is logged and the task ends.
                traceSource.TraceEvent(TraceEventType.Error, 0, @"TrimOldLogFiles failed with: {0}", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Notify of startup time.
        /// </summary>
        private static void ShowInit()
        {
            // Called by the SHOWinit terminal command.
            initTimer.Show();
        }

        /// <summary>
        /// Process command input
        /// </summary>
        private static void CommandInterpreterLoop()
        {
            // Registers the interpreter thread with ThreadManager before the loop runs.
            ThreadManager.Add((string)null);
            // Both arguments are passed as null.
            Singleton<Interp>.Instance.CmdInterpLoop(null, null); // to interpret command line
        }

        /// <summary>
        /// Keep running if an async thread throws
        /// </summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // Have to be sure this event is handled, best not to be on the stack
            try
            {
                // A thrown object that is not an Exception becomes null here and is logged as
                // such.
                Exception e = args.ExceptionObject as Exception;
                traceSource.TraceEvent(TraceEventType.Critical, 0, @"Unhandled Exception: {0}", e);
            }
            catch (Exception)
            {
                // Pass the exception on
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }

            if( ! ProcessUtil.UnhandledExceptionsTerminateProcess )
            {
                // When UnhandledExceptionsTerminateProcess is false, the process exits with code 1
                // right after logging; when true, the handler returns and the runtime carries on
                // with its own handling.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Keep running if an async task throws
        /// </summary>
        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs args)
        {
            // Have to be sure this event is handled, best not to be on the stack
            try
            {
                // The task's AggregateException is logged at Critical.
                traceSource.TraceEvent(TraceEventType.Critical, 0, @"Unobserved task exception: {0}", args.Exception);
            }
            catch (Exception)
            {
                // Pass the exception on
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            if( ! ProcessUtil.UnhandledExceptionsTerminateProcess )
            {
                // Marking it observed stops the runtime from escalating it; this happens only when
                // UnhandledExceptionsTerminateProcess is false.
                args.SetObserved();
            }
        }

        /// <summary>
        /// Create the main window
        /// </summary>
        private void CreateMainWindow()
        {
            // Create a window behind the splash screens to keep the application in memory
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            // A zero-size CommandTable with no screen becomes the main window.
            Application.Current.MainWindow = new CommandTable(traceSource, null, rect);
            Application.Current.MainWindow.Show();
            // Show creates the native window handle that ConfirmExit later wraps; hiding it leaves
            // a window open, so the application keeps running after every splash window has
            // closed.
            Application.Current.MainWindow.Hide(); // Mainwindow just there to keep app in memory when all splash windows are closed.
        }

        /// <summary>
        /// Has it timed out?
        /// </summary>
        /// <returns></returns>
        private bool HasTimedOut()
        {
            // Example: started 10:00:00, it is true from just after 10:05:00 onward.
            return DateTime.Now - startTime > splashTimeout;
        }

        /// <summary>
        /// Close all splash screens
        /// </summary>
        private void CloseSplashScreens()
        {
            // If we have some open Splash Windows, close them.
            lock (splashWindows)
            {
                // Iterates over a copy because each window is removed from the list inside the
                // loop, and changing a List during its own foreach throws.
                foreach (CommandTable window in splashWindows.ToArray())
                {
                    window.Close();
                    splashWindows.Remove(window);
                }

                // Any entries left after the loop are reported as a warning.
                if (splashWindows.Any())
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Not all splash screens were closed.");
                }
            }
        }

        /// <summary>
        /// Update splash screen progress and close the splash screens once complete.
        /// </summary>
        private void OnProgress(int percent)
        {
            // Marks activity for the progress timer before anything else, even if the dispatcher
            // call below fails.
            progressUpdated = true;

            // Stored before dispatching so ShowSplashScreen and windows created by screen changes
            // see the new value.
            progress = percent;

            // Invoke at Send priority runs the update synchronously, so the sequencer's reporting
            // thread waits until the splash windows are updated or closed.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                                                              {
                                                                  if (Application.Current.MainWindow != null)
                                                                  {
                                                                      try
                                                                      {
                                                                          // Below 100 forwards the percentage to every window.
                                                                          // At 100 or more it detaches screen tracking and
                                                                          // closes the windows, or only logs if they are
                                                                          // already gone.
                                                                          if (percent < 100)
                                                                          {
                                                                              // Still progressing
                                                                              lock (splashWindows)
                                                                              {
                                                                                  foreach (CommandTable splashWindow in splashWindows)
                                                                                  {
                                                                                      splashWindow.CloneReference(percent);
                                                                                  }
                                                                              }
                                                                          }
                                                                          else
                                                                          {
                                                                              // "Finished" or some one said counting > 100
                                                                              ScreenConfiguration.Instance.OnScreenChanged -= OnScreenConfigurationChanged;
                                                                              bool anySplashWindow;
                                                                              lock (splashWindows)
                                                                              {
                                                                                  anySplashWindow = splashWindows.Any();
                                                                              }
                                                                              if (anySplashWindow)
                                                                              {
                                                                                  // The elapsed time is formatted as
                                                                                  // minutes:seconds.tenths, e.g. 83.4 s appears as
                                                                                  // "01:23.4".
                                                                                  traceSource.TraceEvent(TraceEventType.Information, 0, @"Closing splash screens as progress has reached {0}% after {1:mm\:ss\.f}", percent, DateTime.Now - startTime);
                                                                                  CloseSplashScreens();
                                                                              }
                                                                              else
                                                                              {
                                                                                  traceSource.TraceEvent(TraceEventType.Information, 0, @"Overall progress has reached {0}% after {1:mm\:ss\.f} but splash screens have already closed.", percent, DateTime.Now - startTime);
                                                                              }
                                                                          }
                                                                      }
                                                                      catch (Exception e)
                                                                      {
                                                                          // Any failure here is logged at Information and the
                                                                          // sequencer is not told.
                                                                          traceSource.TraceEvent(TraceEventType.Information, 0, string.Format(@"StartProgress: Unexpected error encountered: {0}", e));
                                                                      }
                                                                  }
                                                                  else
                                                                  {
                                                                      traceSource.TraceEvent(TraceEventType.Error, 0, @"StartProgress: Failed as App.MainWindow was found to be null");
                                                                  }
                                                              }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Start the start sequencer and listen for exit requests
        /// </summary>
        private void InitStartSequencer()
        {
            try
            {
                // If UpdateSelection throws, the exit handler below is never attached; the
                // exception is only logged.
                SolutionSite.DeleteOptions.UpdateSelection(new PartitionStream(OnProgress));
                SolutionSite.DeleteOptions.nextUri += OnExitRequested;
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, @"InitStartSequencer: exception: " + e);
            }
        }

        private void OnExitRequested(object sender, AspectList args)
        {
            // Passes the request's shutdown-after-exit and remote flags through to the dispatcher.
            ExitOnDispatcherThread(args.ShutdownAfterExit, args.RemoteShutdown);
        }

        private void ExitOnDispatcherThread(bool shutdownAfterExit, bool remoteShutdown)
        {
            try
            {
                // Invoke at Send priority blocks the caller until Exit finishes, which can include
                // waiting up to 30 s for log output and several seconds of sleep.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                                                                 {
                                                                     if (Application.Current.MainWindow != null)
                                                                     {
                                                                         try
                                                                         {
                                                                             // Exit exceptions are caught inside the dispatched
                                                                             // action so they never reach the requesting thread.
                                                                             Exit(shutdownAfterExit, remoteShutdown);
                                                                         }
                                                                         catch (Exception e)
                                                                         {
                                                                             traceSource.TraceEvent(TraceEventType.Error, 0, @"ExitOnDispatcherThread: Failed with exception: {0}", e);
                                                                         }
                                                                     }
                                                                     else
                                                                     {
                                                                         traceSource.TraceEvent(TraceEventType.Error, 0, @"ExitOnDispatcherThread: Failed as App.MainWindow was found to be null");
                                                                     }
                                                                 }), System.Windows.Threading.DispatcherPriority.Send);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, @"ExitOnDispatcherThread: Got exception invoking: {0}", e);
            }
        }

        /// <summary>
        /// Exit the Application.
        /// </summary>
        public void NavigateQueue(object sender, EventArgs e)
        {
            // Exits without powering off and as a local request, so the user is asked to confirm
            // unless on a console or already shutting down.
            ExitOnDispatcherThread(false, false);
        }

        private void Exit(bool shutdownAfterExit, bool remoteShutdown)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Exit: called with shutdownAfterExit {0}, isRemoteShutdown {1}", shutdownAfterExit, remoteShutdown);

            // A second request while an exit is in progress is logged and dropped.
            if (exiting)
            {
                return;
            }

            exiting = true;

            // A remote request skips confirmation; because || short-circuits, ConfirmExit is not
            // called at all.
            bool shutdown = remoteShutdown || ConfirmExit();
            if (shutdown)
            {
                traceSource.TraceEvent(TraceEventType.Critical, 0, "Exit: is exiting with shutDownAfterExit {0}, isRemoteShutdown {1}", shutdownAfterExit, remoteShutdown);
                if (!shutdownRequested)
                {
                    shutdownRequested = true;
                    // Called only once per process because of shutdownRequested; the second
                    // argument is the inverse of remoteShutdown.
                    SolutionSite.DeleteOptions.InsertAspect(false, !remoteShutdown, shutdownAfterExit);
                }

                // Wait for outstanding log tasks to complete before closing files
                int start = Environment.TickCount;
                // Waits up to 30000 ms for outstanding log output before files are closed.
                TelnetAndSeverityInit.WaitForOutputToComplete(30000);
                int end = Environment.TickCount;
                // The TickCount difference is the wait in milliseconds.
                traceSource.TraceEvent(TraceEventType.Information, 0, "Exit: waited {0} for output to be output", end - start);

                try
                {
                    // The disk manager is disposed before shutdown, and the steps after Shutdown
                    // still run because Shutdown returns to this method.
                    FileSystemFuncs.DiskMgr.Dispose();
                    Application.Current.Shutdown();
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Exit: error calling Close(): {0}", e);
                }

                // The exiting event is written even if the dispose or shutdown above failed.
                LogWindowsEvent(@"SSS with ID " + instanceId + @" exiting");

                // Allow some time for shutdown tasks to finish
                if (shutdownAfterExit)
                {
                    // A remote request waits 1 s before power off, a local one waits 1 s plus 5 s.
                    Thread.Sleep(1000);

                    if (!remoteShutdown)
                    {
                        Thread.Sleep(5000);
                    }

                    traceSource.TraceEvent(TraceEventType.Critical, 0, "REQUESTING SYSTEM POWER OFF!");
                    PowerManagement.PowerOff();
                }

                // Ended last so every message above, including the power off request, is traced.
                traceSource.End();
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "Exit: Not exiting after all.");
                // Cleared so a later exit request can prompt again.
                exiting = false;
            }
        }

        private static bool ConfirmExit()
        {
            // Asks only when not on a console and the application is not already shutting down; in
            // every other case the exit goes ahead.
            if (!ConsoleProcessUtil.IsOnAConsole && !LifetimeManagement.ApplicationIsShuttingDown)
            {
                if (Application.Current.MainWindow != null)
                {
                    // Show as a modal dialog.
                    System.Windows.Forms.NativeWindow iwin32Window = new System.Windows.Forms.NativeWindow();
                    // The main window's handle is wrapped as a Windows Forms owner so the dialog
                    // is modal to it; this needs the handle created by CreateMainWindow.
                    iwin32Window.AssignHandle(new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);
                    // Any answer other than Yes, including closing the dialog, cancels the exit.
                    if (ServerList.SaveLine(iwin32Window, "Are you sure you want to exit the application?", "Example Vendor") != System.Windows.Forms.DialogResult.Yes)
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "ConfirmExit: User chose not to shut down.");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Write a message to the Windows event log and our own log.
        /// </summary>
        private static void LogWindowsEvent(string message)
        {
            try
            {
                // Writes to the Application log with source "Application" and event id 1000; any
                // failure, such as a missing source or missing rights, is caught.
                EventLog system = new EventLog("Application") { Source = "Application" };
                system.WriteEntry(message, EventLogEntryType.Information, 1000);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, @"Unable to write to Windows Event log with {0}", e);
            }

            // The message is always written to the trace, whether or not the event log write
            // worked.
            traceSource.TraceInformation(message);
        }

        /// <summary>
        /// Add the terminal commands
        /// </summary>
        private void AddTerminalCommands()
        {
            // SafeShutDown takes two optional t/f arguments, poweroff and remote, handled by
            // ShutDown.
            Singleton<Interp>.Instance.AddCmd(new Cmd("SafeShutDown", "[poweroff t/f] [remote t/f] Safely shut the console down.", ShutDown,
                                                      new OptionalArgument("poweroff", @"Should we power off after shutting down t/f?"),
                                                      new OptionalArgument("remote", @"Should we treat this as a remote shut down t/f?")
                                             ));
        }

        /// <summary>
        /// Handle a Command Interpreter testCommand
        /// </summary>
        /// <param name="args"></param>
        private void ShutDown(UserArgumentValues args)
        {
            // Defaults are power off true and remote false, so a bare SafeShutDown asks for
            // confirmation where that applies and then powers the machine off.
            bool powerOff = true;
            if (args.ArgumentIsPresent(@"poweroff"))
            {
                args.GetBoolValueForArgument(@"poweroff", out powerOff);
                Console.WriteLine(string.Format(@"Shutdown from terminal: User specified poweroff: {0}", powerOff));
            }
            bool remote = false;
            if (args.ArgumentIsPresent(@"remote"))
            {
                args.GetBoolValueForArgument(@"remote", out remote);
                Console.WriteLine(string.Format(@"Shutdown from terminal: User specified remote: {0}", remote));
            }

            Console.WriteLine(string.Format(@"Shut down from terminal command with powerOff: {0} remote: {1}", powerOff, remote));
            // powerOff becomes shutdownAfterExit, and the request is run on the dispatcher like
            // any other exit.
            ExitOnDispatcherThread(powerOff, remote);
        }

        /// <summary>
        /// Restart SSS to free memory
        /// </summary>
        private void RestartToFreeMemory()
        {
            if (Application.Current.MainWindow != null)
            {
                // A mutex can only be released by the thread that owns it; this runs on the
                // dispatcher thread, where CloneReference created the mutex with initial
                // ownership.
                singleInstanceMutex.ReleaseMutex();
                // Starts a new instance before this one shuts down.
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
            }
            else
            {
                // With no main window, nothing is restarted and only an error is logged.
                traceSource.TraceEvent(TraceEventType.Error, 0, "OnMaximumMemoryUseExceeded: Failed to shutdown SSS as App.MainWindow == null");
            }
        }
    }
}
