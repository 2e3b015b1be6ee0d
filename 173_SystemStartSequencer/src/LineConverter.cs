/*
 * Drives the application's start-up and shut-down. A named system-wide mutex admits only one
 * instance, and a chain of labelled steps then runs through a shared init timer: configuration,
 * logging, networking, memory and log-size monitoring, the command interpreter, a hidden main
 * window, per-screen splash windows and finally the start sequencer. The start sequencer reports
 * progress through CloseTextFile, which updates the splash windows or closes them at 100%. A
 * one-minute timer also closes them after five minutes or a minute without progress. Shut-down
 * requests from the terminal command, the start sequencer event and UpdateMethod all pass through
 * GenerateGroup onto the dispatcher thread and then into OrderAction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Rectangle = System.Drawing.Rectangle;
using Timer = System.Windows.Forms.Timer;

namespace SystemStartSequencer
{
    using CmdInterp = PRIRORA.CmdInterp;
    using Diagnostics = PRIRORA.Diagnostics;
    using Severity = PRIRORA.Severity;
    using TalbeVik = PRIRORA.TalbeVik;
    using TempestUtils = PRIRORA.TempestUtils;
    using UtilsLib = PRIRORA.UtilsLib;
    using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

    /// <summary>
    /// This class controls start-up and shut-down.
    /// </summary>
    internal class LineConverter
    {
        /// <summary>
        /// Taken at start-up and held for the life of the process. It is released only in
        /// FormatClient, just before a restart, so that the new process can create it afresh.
        /// </summary>
        private Mutex _theMutex;
        /// <summary>
        /// Every start-up step is registered through Init with a label. The SHOWinit terminal
        /// command calls Show on this same instance.
        /// </summary>
        private static readonly TalbeVik.InitTimer IdStartupTimer = new TalbeVik.InitTimer();

        /// <summary>
        /// Trace source used for all logging in this class. The start-up catch block uses it only
        /// after the "Start Severity" step has run; before that, exceptions go to the console.
        /// </summary>
        private static readonly Severity.SeverityTraceSource IdTs =
            new Severity.SeverityTraceSource("SystemStartSequencer.App", SourceLevels.All);

        /// <summary>
        /// Random token written to the Windows event log at start and again at exit, so the two
        /// entries of one run can be paired. For example, Next() returning 255 gives "0x000000ff".
        /// </summary>
        private static readonly string IdToken = $"0x{new Random().Next():x8}";
        /// <summary>
        /// 10 MiB (10,485,760 bytes). This is both the limit handed to the file size monitor and
        /// the size TrimOldLogFiles trims the matching log chunks down to.
        /// </summary>
        private const long MaxLogDirBytes = 10 * 1024L * 1024L;
        private const long MiB = 1024L * 1024L;
        /// <summary>
        /// Timer interval of 60,000 ms. Each tick checks whether progress has arrived since the
        /// previous tick.
        /// </summary>
        private const int FirstCancel = 60 * 1000; // 60 seconds between splash screen checks
        /// <summary>
        /// Last progress percentage reported through CloseTextFile. ShowForScreen reads it to
        /// decide whether a newly added screen still gets a splash window.
        /// </summary>
        private int _progressDone;
        /// <summary>
        /// Re-entry guard for OrderAction. It is reset to false if the user declines the exit
        /// confirmation.
        /// </summary>
        private bool _isExiting;
        /// <summary>
        /// Makes sure the start sequencer is told to close at most once, even if OrderAction runs
        /// again after a declined confirmation.
        /// </summary>
        private bool _shuttingDown;
        /// <summary>
        /// Set to true by every progress report and cleared at the end of every timer tick. A tick
        /// that finds it false therefore means no progress arrived during the last interval.
        /// </summary>
        private bool _allSplashScreensVisible;
        /// <summary>
        /// Set at the very start of TestIcon. It is the base for the five-minute splash timeout and
        /// for the elapsed times in the log messages.
        /// </summary>
        private DateTime _splashScreensActivationTime;

        /// <summary>
        /// Every read or change of this list is done under a lock on the list itself, because
        /// progress reports, screen changes and the timer all touch it.
        /// </summary>
        private readonly List<MainWindow> _splashWindows = new List<MainWindow>();
        /// <summary>
        /// Five minutes after activation, RemoveAction reports a timeout and the next timer tick
        /// closes any remaining splash windows.
        /// </summary>
        private readonly TimeSpan _splashScreenTimeoutMax = new TimeSpan(0, 5, 0);

        static LineConverter()
        {
            // Runs once before the first instance is created, so thread listing is ready before
            // the "Add Thread Commands" step registers its commands.
            Diagnostics.Platform.ListThreads.Init();
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public LineConverter()
        {

        }

        /// <summary>
        /// Called when app is loaded (and about to be show for first time
        /// </summary>
        public void TestIcon(StartupEventArgs args)
        {
            // Decides where a start-up exception is reported. While false, the trace source has
            // not been started, so the catch writes to the console instead.
            bool startupComplete = false;

            try
            {
                _splashScreensActivationTime = DateTime.Now;

                // The "Global\\" prefix puts the mutex in the machine-wide namespace, so instances
                // in other sessions see it too. If createdNew is false, another process already
                // holds the name and this one quits.
                _theMutex = new Mutex(true, "Global\\PrivoLin_SystemStartSequencer", out bool createdNew);
                if (!createdNew)
                {
                    Console.WriteLine("Another instance of related software is running.");
                    MessageBox.Show("Another instance of related software is running.", "PrivoLin");
                    // Shutdown is followed by an immediate return so that none of the later
                    // start-up steps run in the second instance.
                    Application.Current.Shutdown();

                    return;
                }

                /* Delay startup slightly when running on a console. */
                if (TempestUtils.ProcessUtil.IsOnAConsole)
                {
                    // On a console, start-up waits one second and then checks whether the session
                    // is already ending, in which case it stops before doing any work.
                    Thread.Sleep(1000);

                    /* SystemStartSequencer might still be waiting for things to work with when the user shutsdown. */
                    if (UtilsLib.Platform.LifetimeManagement.SessionIsEnding)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                }

                // Ties the init timer's progress output to this class's trace source before any
                // step is registered.
                IdStartupTimer.ShowProgress(IdTs);

                // Runs first so that the "-h" flag can hide the App's ToggleDeployment element
                // before anything else is shown.
                IdStartupTimer.Init("Check For Hidden Flag", () => { SortAction(args.Args); });
                
                // Registers the SafeShutDown command before the interpreter thread is started
                // further down.
                IdStartupTimer.Init("Add Terminal Commands", DetachActivity);
                // Changes only the current thread's culture. Other threads created later keep
                // their own default culture.
                IdStartupTimer.Init("Set Culture", () =>
                {
                    /* Set culture info to en-GB, so it doesn't vary between systems */
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                });


                // Both handlers only log and, depending on
                // ProcessUtil.UnhandledExceptionsTerminateProcess, either rethrow or exit or mark
                // the exception as observed.
                IdStartupTimer.Init("Register For Unhandled Exceptions", () =>
                {
                    AppDomain.CurrentDomain.UnhandledException += DetachEditor;
                    TaskScheduler.UnobservedTaskException += RegisterPackage;
                });

                // Must run before "Set Up Splash Screens", because FindForm reads
                // ArgumentXElements from this same singleton.
                IdStartupTimer.Init("Read XML configuration", () => Singleton<StartSequencerXmlConfig>.Instance.RegisterPackage());

                IdStartupTimer.Init("Loading screen configuration if provided ", () => { ScreenConfigurationFile.DeployConnection(); });
                IdStartupTimer.Init("Init From Product Platform",
                    () => { ProductPlatformDetect.DeployConnection(); });

                IdStartupTimer.Init("Telnet & Severity", () =>
                {
                    TalbeVik.Initialisation.TelnetAndSeverityInit.InitTelnetAndSeverity(
                        "SystemStartSequencer",
                        ProcessUtil.IsInDevelopmentMode, 2330, false, null);
                });
                // Starts the trace source with the system information string. From the next line
                // on, start-up failures are logged through it as Critical.
                IdStartupTimer.Init("Start Severity",
                    () => { IdTs.Begin(TempestUtils.ProcessUtil.GetSystemInformationString()); });

                startupComplete = true;

                // Writes the start entry with IdToken to the event log; OrderAction writes the
                // matching exit entry.
                IdStartupTimer.Init("Log Windows Event", () => { CheckFile($"SSS with ID {IdToken} starting"); });

                IdTs.TraceEvent(TraceEventType.Information, 0, "Running as admin: {0}", UtilsLib.Platform.ProcessUtil.IsAdministrator() ? "True" : "False");

                if (UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded)
                {
                    IdTs.TraceEvent(TraceEventType.Information, 0, "Windows Embedded version: {0}", TempestUtils.ProcessUtil.WindowsEmbeddedVersion(IdTs));
                }

                IdStartupTimer.Init("Test Windows Timer Consistency", () => { new TalbeVik.Platform.WinTimerTest(0.2).RunTestAsync(); });

                IdStartupTimer.Init("Detect Adapters", () =>
                {
                    Singleton<NetworkAdapters>.Instance.DetectAdapters(DetectionScope.LocalOnly, false, false, false);
                });

                IdStartupTimer.Init("Start Network Database Discovery", () =>
                {
                    NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.SecondaryDevice |
                                                              NetworkComponentType.DawDevice);
                });

                IdTs.TraceEvent(TraceEventType.Information, 0, "System Start Sequencer starting with command line {0}", Environment.CommandLine);
                // The size limit is 1 GiB (1,073,741,824 bytes) on a console and 128 MiB
                // (134,217,728 bytes) otherwise.
                IdStartupTimer.Init("Archive Logs", () => LogFileArchiver.ArchiveLogs(TempestUtils.ProcessUtil.IsOnAConsole ? 1024 * 1024 * 1024L : 128 * 1024 * 1024L, null));

                IdStartupTimer.Init("File Size Monitor", () =>
                {
                    // CopyRegistry is passed as the file filter, MaxLogDirBytes as the limit and
                    // JoinAddin as the handler. TrimOldLogFiles uses the same filter and limit
                    // when it deletes files.
                    Singleton<FileSizeMonitor>.Instance.StartMonitoringDirectory(
                        SystemFilePaths.CurrentLogFileDir, f => CopyRegistry(f), MaxLogDirBytes, JoinAddin);
                });

                IdStartupTimer.Init("Start Cmd Interp", () =>
                {
                    // Being a background thread, the interpreter loop does not keep the process
                    // alive once the foreground threads end.
                    Thread cmdInterpThread = new Thread(ClearDevice) { Name = "Command Interpreter", IsBackground = true };
                    ThreadManager.Add(cmdInterpThread);
                    cmdInterpThread.Start();
                });

                IdStartupTimer.Init("Add Main Thread To ThreadManager", () =>
                {
                    // Registers the calling (main) thread with the thread manager and names it, as
                    // ClearDevice does for the interpreter thread.
                    ThreadManager.Add((string)null);
                    Thread.CurrentThread.Name = "Main";
                });

                IdStartupTimer.Init("Add Thread Commands", Diagnostics.Platform.ListThreads.AddCommands);

                IdStartupTimer.Init("Thread Test", () => { new ThreadTest(0, true); });
                // The hidden main window has to exist before the splash windows, because
                // CreateSplashWindow uses it as their owner. The dispatcher callbacks also refuse
                // to act while MainWindow is null.
                IdStartupTimer.Init("Create Main Window", ToggleXmlFile);

                IdStartupTimer.Init("Force GC2", () => { GarbageTest.ForceGc2("Init", true); });

                IdStartupTimer.Init("Garbage Test",
                    () =>
                    {
                        // The interval is 400 MiB. The warning level is 85% of the 350 MiB soft
                        // limit: 367,001,600 × 0.85 = 311,951,360 bytes, about 297.5 MiB.
                        long interval = 100 * 4 * MiB;
                        long softLimit = 350 * MiB;
                        long warningLevel = (long)(softLimit * 0.85);

                        long atStartOfEachLongOperation = 25 * MiB;

                        new GarbageTest(interval, softLimit, warningLevel,
                            atStartOfEachLongOperation, // log when GC2 needed during long operations
                            100 * MiB); // max amount to temporarily increase limit by during long operartions
                        // When memory use goes over the maximum, HideTextFile either shuts down
                        // (Windows Embedded) or restarts the process.
                        GarbageTest.MaximumMemoryUseExceeded += HideTextFile;
                    });

                // The NowDiscoverable handler is attached before MakeDiscoverable is called, so
                // that the event cannot fire before anyone is listening.
                IdStartupTimer.Init("Make Discoverable", () =>
                {
                    NetworkDatabase.Instance.NowDiscoverable += EditMethod;
                    NetworkDatabase.Instance.MakeDiscoverable();
                });

                IdStartupTimer.Init("Add ShowInit Command", () =>
                {
                    Singleton<CmdInterp.Interp>.Instance.AddCmd(new Cmd("SHOWinit",
                        "Show how long init took", SaveSelection));
                });

                // Runs after the main window and the XML configuration exist, since FindForm
                // depends on both.
                IdStartupTimer.Init("Set Up Splash Screens", FindForm);

                IdStartupTimer.Init("Move Mouse To Bottom Left", PrintEditor);

                // Runs last, so progress callbacks from the start sequencer find the splash
                // windows and the timer already in place.
                IdStartupTimer.Init("Init Start Sequencer", FreeAssistant);
                IdTs.StatupComplete(_splashScreensActivationTime);
            }
            catch (Exception e)
            {
                // An exception from any step ends start-up; none of the remaining steps run.
                if (startupComplete)
                {
                    IdTs.TraceEvent(TraceEventType.Critical, 0, "Failed to start with exception: {0}", e);
                }
                else
                {
                    Console.WriteLine("Failed to start with exception: {0}", e);
                }


                // Shut down without displaying extra dialog:
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// CReate the main window - just a fake window to keep program alive - we only have splash screens and hidden message loop window
        /// </summary>
        private void ToggleXmlFile()
        {
            // A zero-size window at the origin. Show and then Hide give it a window handle, which
            // ConfirmExit later wraps as the owner of its dialog, without leaving anything
            // visible.
            Rectangle area = new Rectangle(0, 0, 0, 0);
            Application.Current.MainWindow = new MainWindow(IdTs, null, area);
            Application.Current.MainWindow.Show();

            Application.Current.MainWindow.Hide();
        }

        private void SortAction(string[] commandLineArgs)
        {

            // Only an exact, case-sensitive "-h" argument matches; "-H" or "/h" do not.
            bool match = commandLineArgs.Any(q => q == "-h");

            if (match)
            {
                // If the current application is not an App, the flag is silently ignored.
                App app = Application.Current as App;
                if (app != null)
                {
                    app.ToggleDeployment.Visible = false;
                }
            }
        }

        /// <summary>
        /// Move the mouse cursor to the bottom left of the screen.
        /// </summary>
        private void PrintEditor()
        {
            if (TempestUtils.ProcessUtil.IsOnAConsole)
            {
                IdTs.TraceEvent(TraceEventType.Information, 0, "Moving mouse cursor to bottom left of screen: " +
                                                               $"System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left: {Screen.PrimaryScreen.Bounds.Left} " +
                                                               $"System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom: {Screen.PrimaryScreen.Bounds.Bottom} ");

                // Only on a console. The cursor goes to the left edge and the Bottom value of the
                // primary screen's bounds.
                Win32API.SetCursorPos(Screen.PrimaryScreen.Bounds.Left,
                    Screen.PrimaryScreen.Bounds.Bottom);
            }
        }

        /// <summary>
        /// Find the screens and create the actual client form
        /// </summary>
        private void FindForm()
        {
            bool splashScreensDisabled;

            // Without an args section in the configuration, splash screens are shown by default
            // and the missing section is logged as an error.
            if (Singleton<StartSequencerXmlConfig>.Instance.ArgumentXElements != null)
            {
                // Splash screens are disabled if any attribute named SplashScreen on any argument
                // element has the exact value "false". "False" does not match.
                splashScreensDisabled = Singleton<StartSequencerXmlConfig>.Instance.ArgumentXElements
                    .SelectMany(q => q.Attributes())
                    .Select(a => new { element = a.Parent, attribute = a })
                    .Where(q => q.attribute.Name == @"SplashScreen" && q.attribute.Value == @"false")
                    .Any();
            }
            else
            {
                IdTs.TraceEvent(TraceEventType.Error, 0, "ArgumentXElements is null - maybe no <args> in the SSS config? Defaulting to showing splash screens.");
                splashScreensDisabled = false;
            }

            if (!splashScreensDisabled)
            {
                // Subscribed only when splash screens are shown. The subscription is removed again
                // when the timer closes the splash windows or progress reaches 100%.
                ScreenConfiguration.Instance.OnScreenChanged += HideTemplate;

                foreach (ScreenSettings screen in ScreenConfiguration.Instance.GetScreens())
                {
                    // Skips screens that ShowForScreen rejects. During initial set-up
                    // _progressDone is normally below 100, so every screen gets a window.
                    if (!ShowForScreen(screen)) continue;

                    MainWindow window = CreateSplashWindow(screen);
                    window.Show();
                    
                    // The window is shown before it is added to the list, and the add is done
                    // under the lock shared with the progress and screen-change handlers.
                    lock (_splashWindows)
                    {
                        _splashWindows.Add(window);
                    }
                }
            }

            /* Use a timer to close the splash screens on timeout or when progress stops arriving. */
            Timer timer = new Timer { Interval = FirstCancel };

            // The tick closes the splash windows when no progress arrived since the last tick or
            // when five minutes have passed. For example, with progress at 30 s and 70 s, the
            // ticks at 60 s and 120 s both see the flag set and reset it. If no progress follows,
            // the tick at 180 s closes the windows.
            timer.Tick += (_, __) =>
            {
                if (!_allSplashScreensVisible || RemoveAction())
                {
                    timer.Stop();
                    ScreenConfiguration.Instance.OnScreenChanged -= HideTemplate;

                    bool anySplashWindowsRemaining;

                    lock (_splashWindows)
                    {
                        anySplashWindowsRemaining = _splashWindows.Any();
                    }

                    if (anySplashWindowsRemaining)
                    {
                        // RemoveAction is evaluated again here only to choose the reason text for
                        // the log.
                        IdTs.TraceEvent(TraceEventType.Warning, 0, "Closing splash screens due to {0}", RemoveAction() ? "timeout" : "progress inactivity.");
                        OpenMemory();
                    }
                }

                // Cleared on every tick, so the next tick only counts progress that arrives after
                // this point.
                _allSplashScreensVisible = false;
            };

            timer.Start();
        }

        private bool ShowForScreen(ScreenSettings screen)
        {
            // Before progress reaches 100, every screen qualifies. After that, only the primary
            // screen does, unless running on Windows Embedded. For example, _progressDone 40
            // accepts any screen, while 100 accepts only the primary one.
            return _progressDone < 100 || UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded || screen.Primary;
        }

        /// <summary>
        /// Create a splash window for the specified screen
        /// </summary>
        /// <param name="screen"></param>
        /// <returns></returns>
        private MainWindow CreateSplashWindow(ScreenSettings screen)
        {
            Rectangle windowBounds = SearchAssembly(screen);

            return new MainWindow(IdTs, screen, windowBounds)
            {
                WindowStartupLocation = WindowStartupLocation.Manual,
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            };
        }
        
        private static Rectangle SearchAssembly(ScreenSettings settingsForScreen)
        {
            // On Windows Embedded the splash window fills the screen's own bounds.
            if (UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded)
            {
                return settingsForScreen.Bounds;
            }

            // Otherwise the size and position depend only on the primary work area, not on
            // settingsForScreen. For a 1920×1040 work area: width (int)(1920/2.4) = 800, height
            // (int)(1040/2.4) = 433, yDelta (1040−433)/2 = 303, x (1920−800)/2 = 560.
            int w = (int) SystemParameters.WorkArea.Width;
            int h = (int) SystemParameters.WorkArea.Height;
            int myWidth = (int) (w / 2.4);
            int myHeight = (int) (h / 2.4);
            int yDelta = (h - myHeight) / 2;

            return new Rectangle((w - myWidth) / 2, yDelta, myWidth, myHeight);
        }

        /// <summary>
        /// Called when the screen changes components are shown/hidden
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="op"></param>
        private void HideTemplate(ScreenSettings screen, ScreenOperation op)
        {
            // Screen events can arrive on any thread. The handler re-queues itself on the
            // dispatcher without waiting, then returns, so all window work happens on the UI
            // thread.
            if(!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => HideTemplate(screen, op)));
                return;
            }

            IdTs.TraceEvent(TraceEventType.Information, 0, $"Screen configuration changed. {op}");

            lock ( _splashWindows )
            {
                try
                {
                    /* Find existing windows populating this screen. */
                    MainWindow[] existingWindows = _splashWindows.Where(w => w.ScreenDeviceId == screen.DeviceId).ToArray();

                    switch ( op )
                    {
                        case ScreenOperation.Add:
                        {
                            if(ShowForScreen(screen))
                            {
                                MainWindow subSplashWindow = CreateSplashWindow(screen);
                                subSplashWindow.Show();
                                // A window for a newly added screen is given the current
                                // _progressDone straight away, so it shows the same progress as
                                // the existing windows.
                                subSplashWindow.TestIcon(_progressDone);
                                _splashWindows.Add(subSplashWindow);
                            }

                            break;
                        }
                        case ScreenOperation.Remove:
                        {
                            // Iterates the array copied before the switch, so removing from
                            // _splashWindows inside the loop is allowed.
                            foreach(MainWindow win in existingWindows)
                            {
                                win.Close();
                                _splashWindows.Remove(win);
                            }

                            break;
                        }
                        case ScreenOperation.Change:
                        {
                            foreach(MainWindow win in existingWindows)
                            {
                                // Bounds are recomputed with the same rules as at creation and
                                // handed to the existing window's SortAction.
                                Rectangle windowBounds = SearchAssembly(screen);
                                win.SortAction(windowBounds);
                            }

                            break;
                        }
                        default:
                        {
                            IdTs.TraceEvent(TraceEventType.Warning, 0, $"Unknown screen operation {op}");
                            break;
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Errors are logged and swallowed so that a failure in one screen event does
                    // not escape to the screen configuration code.
                    IdTs.TraceEvent(TraceEventType.Error, 0, $"Exception during screen configuration change: {ex}");
                }
            }
        }

        /// <summary>
        /// Maximum memory use exceeded - shut down or restart
        /// </summary>
        /// <param name="args"></param>
        /// <param name="idx"></param>
        private void HideTextFile(object args, EventArgs idx)
        {
            // Runs synchronously on the dispatcher at Send priority. Windows Embedded shuts down
            // without restarting; any other system restarts the process through FormatClient.
            if (UtilsLib.Platform.ProcessUtil.IsRunningOnWindowsEmbedded)
            {
                Application.Current.Dispatcher.Invoke(() => ViewProcess(), DispatcherPriority.Send);
                return;
            }

            Application.Current.Dispatcher.Invoke(() => FormatClient(), DispatcherPriority.Send);
        }

        /// <summary>
        /// Shut down after maximum memory use was exceeded
        /// </summary>
        private static void ViewProcess()
        {
            // Shutdown is attempted only while the main window exists; otherwise the failure is
            // just logged.
            if (Application.Current.MainWindow != null)
            {
                IdTs.TraceEvent(TraceEventType.Error, 0, "Maximum memory use exceeded - requesting a restart.");
                Application.Current.Shutdown();
            }
            else
            {
                IdTs.TraceEvent(TraceEventType.Error, 0, "OnMaximumMemoryUseExceeded: Failed to shutdown SSS as App.MainWindow == null");
            }
        }

        /// <summary>
        /// We have inited the network database
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="e"></param>
        private static void EditMethod(object idx, NowDiscoverableEventArgs e)
        {
            // Hands the endpoint carried by the NowDiscoverable event to the start sequencer.
            StartSequencer.SearchQueue.ViewProcess(e.LocalInformationEndpoint);
        }

        /// <summary>
        /// Is this a log file we need to remove?
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        private static bool CopyRegistry(FileInfo fileInfo)
        {
            // The extension comparison is ordinal and case-sensitive, so "x_Cont.ZIP" is not
            // selected.
            if (!fileInfo.Extension.Equals(@".zip"))
            {
                return false;
            }

            // Selects .zip chunks whose name contains "_Cont" or starts with "SyslogMessages". For
            // example, "a_Cont1.zip" and "SyslogMessages2.zip" match, but "other.zip" does not.
            bool chopStickProducts = fileInfo.Name.Contains(@"_Cont");
            bool luciferReview = fileInfo.Name.StartsWith(@"SyslogMessages");
            return chopStickProducts || luciferReview;
        }

        /// <summary>
        /// Trim down the logs when the log directory grows too large
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="eventArgs"></param>
        private static void JoinAddin(object obj, EventArgs eventArgs)
        {
            // Trimming runs on a thread-pool task, so the monitor's callback returns at once.
            Task.Run(() => { TrimOldLogFiles(); });
        }

        private static void TrimOldLogFiles()
        {
            try
            {
                // The debug name is cleared in finally because thread-pool threads are reused by
                // other work.
                ThreadManager.AddAndSetDebugName(@"TrimOldLogFiles");
                DirectoryInfo directoryInfo = new DirectoryInfo(SystemFilePaths.CurrentLogFileDir);
                if (directoryInfo.Exists)
                {
                    List<FileInfo> logDirectoryFiles = directoryInfo.EnumerateFiles().Where(CopyRegistry).ToList();
                    if (logDirectoryFiles.Count > 0)
                    {
                        // The byte total of all matching files is converted to disk size once.
                        // Each file is converted again as it is deleted below.
                        long bytesUsedByLogFiles = FileSizeUtils.FileLengthToDiskSize(logDirectoryFiles.Sum(f => f.Length));
                        IdTs.TraceInformation("Total log file chunk size is now {0} B. Deleting oldest chunks.", bytesUsedByLogFiles);

                        // Sort ascending:
                        logDirectoryFiles.Sort((f0, f1) =>
                        {
                            if (f0.CreationTime < f1.CreationTime)
                            {
                                return -1;
                            }
                            else if (f0.CreationTime > f1.CreationTime)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        });

                        int deleted;
                        // Deletes until the total is no more than MaxLogDirBytes or the list runs
                        // out. For example, a total of 14 MiB with files of 3, 3 and 8 MiB: after
                        // the first deletion 11 MiB remains, after the second 8 MiB, so the loop
                        // stops with deleted = 2.
                        for (deleted = 0; (bytesUsedByLogFiles > MaxLogDirBytes) && (deleted < logDirectoryFiles.Count); ++deleted)
                        {
                            long bytesUsedOnDisk = FileSizeUtils.FileLengthToDiskSize(logDirectoryFiles[deleted].Length);
                            try
                            {
                                IdTs.TraceInformation("Deleting log file chunk {0}", logDirectoryFiles[deleted].Name);
                                logDirectoryFiles[deleted].Delete();
                            }
                            catch (Exception exception)
                            {
                                IdTs.TraceEvent(TraceEventType.Error, 0, "TrimOldLogFiles: Cannot delete file {0} with: {1}.", logDirectoryFiles[deleted].Name, exception);
                            }

                            // The size is subtracted even when Delete threw, so the loop still
                            // ends. The deleted counter counts attempts, including failed ones.
                            bytesUsedByLogFiles -= bytesUsedOnDisk;
                        }

                        if (deleted > 0)
                        {
                            IdTs.TraceInformation("Deleted {0} log file chunk(s). Size is now {1} B.", deleted, bytesUsedByLogFiles);
                        }
                        else
                        {
                            IdTs.TraceEvent(TraceEventType.Warning, 0, "Unable to delete any log file chunks. Size is {0} B.", bytesUsedByLogFiles);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IdTs.TraceEvent(TraceEventType.Error, 0, "TrimOldLogFiles failed with: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        
        /* Show how long init took. */
        private static void SaveSelection()
        {
            // Handler for the SHOWinit terminal command; it shows the timings gathered by the init
            // timer.
            IdStartupTimer.Show();
        }

        /* Terminal */
        private static void ClearDevice()
        {
            // Registers this interpreter thread with the thread manager and then blocks in the
            // command loop for the rest of the process.
            ThreadManager.Add((string)null);
            Singleton<CmdInterp.Interp>.Instance.CmdInterpLoop(null, null);
        }

        /// <summary>
        /// CALL BACK - WE HAVE AN UNHANDLED EXCEPTION
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void DetachEditor(object sender, UnhandledExceptionEventArgs args)
        {
            try
            {
                // The as-cast yields null for exception objects that are not of type Exception;
                // null is then logged.
                Exception exception = args.ExceptionObject as Exception;
                IdTs.TraceEvent(TraceEventType.Critical, 0, "Unhandled Exception: {0}", exception);
            }
            catch (Exception)
            {
                /* If we don't exit the process when this happens, we can have a live lock where an unhandled exception keeps firing, produces
                 * another exception and we get an endless log file.*/
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // If logging itself fails and the runtime is going to terminate the process
                    // anyway, the exception is rethrown.
                    throw;
                }
            }

            /* Only call exit if unhandled exceptions do not terminate the process anyway. */
            if (!ProcessUtil.UnhandledExceptionsTerminateProcess)
            {
                // When unhandled exceptions would not end the process, it is ended here with exit
                // code 1.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Register for unhandled exceptions. Such exceptions typically terminate the process, but by  registering for this event, we can be a bit more relaxed about killing the process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void RegisterPackage(object sender, UnobservedTaskExceptionEventArgs args)
        {
            try
            {
                IdTs.TraceEvent(TraceEventType.Critical, 0, "Unobserved task exception: {0}", args.Exception);
            }
            catch (Exception)
            {
                /* If we don't exit the process when this happens, we can have a live lock where an unhandled exception keeps firing, produces
                 * another exception and we get an endless log file.*/
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }

            /* Only mark as observed if unhandled exceptions do not terminate the process. */
            if (!ProcessUtil.UnhandledExceptionsTerminateProcess)
            {
                // Marking the exception as observed stops the task exception from being escalated,
                // so the process keeps running.
                args.SetObserved();
            }
        }

        /// <summary>
        /// Log to the Event Viewer, so it can be found in the future if we know the time approximatly.
        /// </summary>
        /// <param name="str"></param>
        private static void CheckFile(string str)
        {
            const string eventSource = @"Application";

            try
            {
                // Writes to the Application log with source "Application" and event id 1000. Any
                // failure is logged, and the message always reaches the trace source afterwards.
                EventLog eventLog = new EventLog(@"Application")
                {
                    Source = eventSource
                };

                eventLog.WriteEntry(str, EventLogEntryType.Information, 1000);
            }
            catch(Exception ex)
            {
                IdTs.TraceEvent(TraceEventType.Error, "Unable to write to Windows Event log with {0}", ex);
            }

            IdTs.TraceInformation(str);
        }

        /// <summary>
        /// Init cmd line commands
        /// </summary>
        private void DetachActivity()
        {
            // Registers SafeShutDown with two optional arguments. Both are read by SortStore.
            Singleton<CmdInterp.Interp>.Instance.AddCmd(new Cmd("SafeShutDown", "[poweroff t/f] [remote t/f] Safely shut the console down.",
                SortStore,
                new OptionalArgument("poweroff", "Should we power off after shutting down t/f?"),
                new OptionalArgument("remote", "Should we treat this as a remote shut down t/f?")));
        }

        /// <summary>
        /// SHUTDOWN TERMINAL COMMAND
        /// </summary>
        /// <param name="args"></param>
        private void SortStore(UserArgumentValues args)
        {
            // Defaults are powerOff true and remote false. For example, "SafeShutDown poweroff f"
            // leads to GenerateGroup(false, false), which asks for confirmation unless on a
            // console.
            bool powerOff = true;// default true

            if (args.ArgumentIsPresent("poweroff"))
            {
                args.GetBoolValueForArgument("poweroff", out powerOff);
                Console.WriteLine($"Shutdown from terminal: User specified poweroff: {powerOff}");
            }

            bool remote = false;// default false

            if (args.ArgumentIsPresent("remote"))
            {
                args.GetBoolValueForArgument("remote", out remote);
                Console.WriteLine($"Shutdown from terminal: User specified remote: {remote}");
            }

            Console.WriteLine($"Shut down from terminal command with powerOff: {powerOff} remote: {remote}");

            GenerateGroup(powerOff, remote);
        }

        /// <summary>
        /// Maximum memory use exceeded: restart the application
        /// </summary>
        private void FormatClient()
        {
            if (Application.Current.MainWindow != null)
            {
                // The mutex is released before Restart so that the new process can create it
                // instead of reporting that another instance is running. This runs on the
                // dispatcher thread through HideTextFile's Invoke.
                _theMutex.ReleaseMutex();
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
            }
            else
            {
                IdTs.TraceEvent(TraceEventType.Error, 0, $"OnMaximumMemoryUseExceeded: Failed to shutdown SSS as App.MainWindow == null");
            }
        }

        /// <summary>
        /// See if we should stop
        /// </summary>
        /// <returns></returns>
        private bool RemoveAction()
        {
            // True once more than five minutes have passed since TestIcon began.
            return DateTime.Now - _splashScreensActivationTime > _splashScreenTimeoutMax;
        }

        /// <summary>
        /// Close the screen
        /// </summary>
        private void OpenMemory()
        {
            lock (_splashWindows)
            {
                // Iterates a copy, because removing items from the list while enumerating it
                // directly would throw.
                foreach (MainWindow win in _splashWindows.ToArray())
                {
                    win.Close();
                    _splashWindows.Remove(win);
                }

                if (_splashWindows.Any())
                {
                    IdTs.TraceEvent(TraceEventType.Warning, 0, "Not all splash screens were closed.");
                }
            }
        }

        /// <summary>
        /// Something has happened - show the progress screen
        /// </summary>
        /// <param name="progress"></param>
        private void CloseTextFile(int progress)
        {
            // The flags are set on the calling thread before the synchronous dispatch. A timer
            // tick in between therefore already sees that progress arrived.
            _allSplashScreensVisible = true;
            _progressDone = progress;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    try
                    {
                        // At 100% or more the screen-change subscription is dropped and all splash
                        // windows are closed. Below that, each window is updated with the new
                        // value.
                        if (progress >= 100)
                        {
                            ScreenConfiguration.Instance.OnScreenChanged -= HideTemplate;

                            bool anySoonToBeObsoleteSplashWindowsRemaining;

                            lock ( _splashWindows )
                            {
                                anySoonToBeObsoleteSplashWindowsRemaining = _splashWindows.Any();
                            }

                            if (anySoonToBeObsoleteSplashWindowsRemaining)
                            {
                                IdTs.TraceEvent(TraceEventType.Information, 0, "Closing splash screens as progress has reached {0}% after {1:mm\\:ss\\.f}", progress, DateTime.Now - _splashScreensActivationTime);
                                OpenMemory();
                            }
                            else
                            {
                                IdTs.TraceEvent(TraceEventType.Information, 0, "Overall progress has reached {0}% after {1:mm\\:ss\\.f} but splash screens have already closed.", progress, DateTime.Now - _splashScreensActivationTime);
                            }
                        }
                        else
                        {
                            lock (_splashWindows)
                            {
                                foreach (MainWindow win in _splashWindows)
                                {
                                    win.TestIcon(progress);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        IdTs.TraceEvent(TraceEventType.Information, 0, $"StartProgress: Unexpected error encountered: {ex}");
                    }
                }
                else
                {
                    IdTs.TraceEvent(TraceEventType.Error, 0, "StartProgress: Failed as App.MainWindow was found to be null");
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Init the start sequencer itself now
        /// </summary>
        private void FreeAssistant()
        {
            try
            {
                // CloseTextFile is passed as the progress callback, and firstManager is wired to
                // BuildClient, so start sequencer shut-down requests reach GenerateGroup.
                StartSequencer.SearchQueue.RebuildAssistant(new SymbolList(CloseTextFile));
                StartSequencer.SearchQueue.firstManager += BuildClient;
            }
            catch (Exception e)
            {
                IdTs.TraceEvent(TraceEventType.Error, 0, "InitStartSequencer: exception: " + e);
            }
        }

        private void BuildClient(object obj, StartSequencer.ShutdownEventArgs startupEventArgs)
        {
            // Forwards the shut-down flags from the start sequencer event unchanged.
            GenerateGroup(startupEventArgs.ShutdownAfterExit, startupEventArgs.RemoteShutdown);
        }

        /// <summary>
        /// Exit on the dispatcher thread
        /// </summary>
        /// <param name="shutdownAfterExit"></param>
        /// <param name="isRemoteShutdown"></param>
        private void GenerateGroup(bool shutdownAfterExit, bool isRemoteShutdown)
        {
            try
            {
                // Runs synchronously on the dispatcher thread at Send priority. The inner catch
                // handles failures inside OrderAction; the outer one handles failures of Invoke
                // itself.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Application.Current.MainWindow != null)
                    {
                        try
                        {
                            OrderAction(shutdownAfterExit, isRemoteShutdown);
                        }
                        catch (Exception e)
                        {
                            IdTs.TraceEvent(TraceEventType.Error, 0, "ExitOnDispatcherThread: Failed with exception: {0}", e);
                        }
                    }
                    else
                    {
                        IdTs.TraceEvent(TraceEventType.Error, 0, $"ExitOnDispatcherThread: Failed as App.MainWindow was found to be null");
                    }
                }, DispatcherPriority.Send);
            }
            catch (Exception e)
            {
                IdTs.TraceEvent(TraceEventType.Error, 0, $"ExitOnDispatcherThread: Got exception invoking: {e}");
            }
        }

        public void UpdateMethod(object idx, EventArgs e)
        {
            // Public event handler that asks for an exit without power-off and as a local request,
            // so it goes through ConfirmExit.
            GenerateGroup(false, false);
        }

        /// <summary>
        /// Exit the application, optionally powering off afterwards
        /// </summary>
        /// <param name="shutdownAfterExit"></param>
        /// <param name="isRemoteShutdown"></param>
        private void OrderAction(bool shutdownAfterExit, bool isRemoteShutdown)
        {
            IdTs.TraceEvent(TraceEventType.Information, 0, "Exit: called with shutdownAfterExit {0}, isRemoteShutdown {1}", shutdownAfterExit, isRemoteShutdown);

            // A second call while an exit is in progress returns at once. This includes a call
            // that arrives while the confirmation dialog is open.
            if (_isExiting)
            {
                return;
            }

            _isExiting = true;

            // Remote requests skip the confirmation dialog.
            if (isRemoteShutdown || ConfirmExit())
            {
                IdTs.TraceEvent(TraceEventType.Critical, 0, "Exit: is exiting with shutDownAfterExit {0}, isRemoteShutdown {1}", shutdownAfterExit,
                    isRemoteShutdown);

                if (!_shuttingDown)
                {
                    _shuttingDown = true;
                    // The start sequencer is told to close once, with !isRemoteShutdown as its
                    // second argument.
                    StartSequencer.SearchQueue.CloseTextFile(false, !isRemoteShutdown, shutdownAfterExit);
                }

                int waitStartTickCount = Environment.TickCount;

                // Waits up to 30 seconds for trace output to finish and logs the actual wait in
                // ticks.
                TalbeVik.Initialisation.TelnetAndSeverityInit.WaitForOutputToComplete(30000);

                int waitFinishTickCount = Environment.TickCount;

                IdTs.TraceEvent(TraceEventType.Information, 0, "Exit: waited {0} for output to be output", waitFinishTickCount - waitStartTickCount);

                try
                {
                    // The disk manager is disposed before Shutdown. Errors from either call are
                    // logged, and the exit continues.
                    TalbeVik.Platform.FileSystem.FileSystemFuncs.DiskMgr.Dispose();
                    Application.Current.Shutdown();
                }
                catch (Exception e)
                {
                    IdTs.TraceEvent(TraceEventType.Error, 0, "Exit: error calling Close(): {0}", e);
                }

                // Writes the exit entry with the same IdToken as the start entry.
                CheckFile($"SSS with ID {IdToken} exiting");

                if (shutdownAfterExit)
                {
                    // Waits one second before power-off, plus five more for local requests: 6 s in
                    // total locally and 1 s for a remote request.
                    Thread.Sleep(1000);
                    
                    if (!isRemoteShutdown)
                    {
                        Thread.Sleep(5000);
                    }

                    IdTs.TraceEvent(TraceEventType.Critical, 0, "REQUESTING SYSTEM POWER OFF!");

                    TalbeVik.Platform.PowerManagement.PowerOff();
                }

                // Ends the trace source last, after every exit message has been logged.
                IdTs.End();
            }
            else
            {
                IdTs.TraceEvent(TraceEventType.Information, 0, "Exit: Not exiting after all.");
                // Clears the guard so that a later exit request can run in full.
                _isExiting = false;
            }
        }

        /// <summary>
        /// Are you sure you wanna go?
        /// </summary>
        /// <returns></returns>
        private static bool ConfirmExit()
        {
            // Asks only when not on a console, not already shutting down and a main window exists.
            // In every other case the exit goes ahead.
            if (!TempestUtils.ProcessUtil.IsOnAConsole &&
                !LifetimeManagement.ApplicationIsShuttingDown && Application.Current.MainWindow != null)
            {
                NativeWindow window = new NativeWindow();
                // The WPF main window's handle is wrapped in a NativeWindow so it can act as the
                // owner of the message box.
                window.AssignHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);

                System.Windows.Forms.DialogResult answer =
                    YesNoMessageBox.SearchBitmap(window, "Are you sure you want to exit the application?", "PrivoLin");
                // Any answer other than Yes cancels the exit.
                if (answer != System.Windows.Forms.DialogResult.Yes)
                {
                    IdTs.TraceEvent(TraceEventType.Information, 0, "ConfirmExit: User chose not to shut down.");
                    return false;
                }
            }
            return true;
        }
    }
}
