using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.TalbeVik;
using PRIRORA.Severity;
using PRIRORA.TermMan;
using PRIRORA.Telnet;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Initialisation
{
    /// <summary>
    /// Sets up severity logging and console redirection, and switches the telnet server on and off
    /// from three inputs.
    /// </summary>
    public static class TelnetAndSeverityInit
    {
        public const int FrontPanelTelnetPort = 23;
        public const int ControlRoomCoreTelnetPort = 2323;
        public const int OverviewTelnetPort = 2323;
        public const int AudioServerTelnetPort = 2324;
        public const int MetersDisplayPort = 2326;
        public const int MeterDataManagerPort = 2327;
        public const int ControlSurfacePort = 2328;
        public const int SmallScreenPort = 2329;
        public const int SssPort = 2330;
        public const int TestHarnessPort = 2331;
        public const int MeterBridgePort = 2332;
        public const int HelpBrowserPort = 2333;
        public const int LiveTabletBridgePort = 2334;
        public const int SyslogServerPort = 2335;
        public const int MeterBridgePort2 = 2336;
        public const int MeterBridgePort3 = 2337;
        public const int MeterBridgePort4 = 2338;
        public const int MeterBridgePort5 = 2339;
        public const int MeterBridgeControllerPort = 2440;
        public const int GroupSnoopPort = 2441;
        public const int TinyScreenPort = 2442;
        public const int AutomationMenuPort = 2443;
        public const int EffectsMenuPort = 2444;
        public const int ChannelViewPort1 = 2445;
        public const int ChannelViewPort2 = 2446;
        public const int SetupMenuPort = 2447;
        public const int DscopeManagerPort = 2448;
        public const int AppManagerPort = 2449;
        public const int NetworkIoUpdaterPort = 2450;
        public const int NetworkIoControllerPort = 2451;

        private static SeverityTraceSource trace;
        private static MultiWriter consoleOutput;
        private static int? telnetPort;
        private static bool telnetAlwaysEnabled;
        private static bool telnetRunning;

        private static readonly object stateLock = new object();

        private static readonly TelnetWriter telnetWriter = new TelnetWriter();
        private static readonly WriteableReader telnetReader = new WriteableReader();
        private static readonly FileSystemWatcher configFileWatcher = new FileSystemWatcher();
        /// <summary>
        /// Null means SetTelnetEnabled has never been called, so this input does not enable telnet.
        /// </summary>
        private static bool? telnetEnabledProperty;

        private static bool IsEmbedded => ProcessUtil.HardwarePlatform.IsEmbedded();

        /// <summary>
        /// The file means opposite things. On embedded hardware telnet is on unless
        /// DisableTelnet.cfg exists; elsewhere it is off unless EnableTelnet.cfg exists.
        /// </summary>
        private static string TelnetConfigFileName => IsEmbedded ? "DisableTelnet.cfg" : "EnableTelnet.cfg";

        private static string TelnetConfigFilePath => Path.Combine(SystemFilePaths.ConfigFileDir, TelnetConfigFileName);

        private static bool TelnetConfigFileExists => File.Exists(TelnetConfigFilePath);

        public static bool TelnetEnabledFromFile => IsEmbedded ? !TelnetConfigFileExists : TelnetConfigFileExists;


        public static void SetTelnetEnabled(bool enabled)
        {
            // Only a change triggers an update. The first call always counts as a change, because
            // the stored value starts as null.
            if (telnetEnabledProperty != enabled)
            {
                telnetEnabledProperty = enabled;
                UpdateTelnetState("TelnetEnabled changed");
            }
        }


        /// <summary>
        /// Before InitTelnetAndSeverity has run there is no writer, so this returns at once.
        /// </summary>
        public static void WaitForOutputToComplete(int timeoutMs) => consoleOutput?.WaitForOutputToBeWritten(timeoutMs);

        public static void InitTelnetAndSeverity(string prompt,
                                                 bool telnetAlwaysEnabled = false,
                                                 int? port = null,
                                                 bool readFromConsole = false,
                                                 string extraLogIdentifier = null)
        {
            // This must come first: it creates the trace that UpdateTelnetState and StartTelnet
            // write to.
            consoleOutput = InitConsoleAndSeverity("Console Output to Console & Severity", extraLogIdentifier);
            // Port and the always-enabled flag are stored before the input, watcher and state
            // updates that read them.
            telnetPort = port;
            TelnetAndSeverityInit.telnetAlwaysEnabled = telnetAlwaysEnabled;
            InitConsoleInput(readFromConsole);
            InitConfigFileWatcher();
            UpdateTelnetState("InitTelnetAndSeverity called");
            InitInterp(prompt);
        }

        private static MultiWriter InitConsoleAndSeverity(string writerName, string extraLogIdentifier)
        {
            // Early severity setup runs before Console.Out is replaced, and late setup runs after,
            // so it gets the wrapping writer.
            Singleton<SeveritySetter>.Instance.EarlyInit(SystemFilePaths.BaseLogFileDir,
                                         SystemFilePaths.CurrentLogFileDir,
                                         extraLogIdentifier);
            // Console output is wrapped in one MultiWriter, so the telnet writer can later be
            // added or removed without touching Console again.
            var multiWriter = new MultiWriter(writerName, Console.Out);
            Console.SetOut(multiWriter);
            Singleton<SeveritySetter>.Instance.LateInit(multiWriter);
            trace = new SeverityTraceSource(nameof(TelnetAndSeverityInit), SourceLevels.Information);
            MultiWriter.SetTraceSource(new SeverityTraceSource(nameof(MultiWriter)));
            MultiReader.SetTraceSource(new SeverityTraceSource(nameof(MultiReader)));
            return multiWriter;
        }

        private static void InitConsoleInput(bool readFromConsole)
        {
            // Without a port the console input is left unchanged. With readFromConsole, local
            // console and telnet input are merged.
            if (telnetPort.HasValue)
                if (readFromConsole)
                    Console.SetIn(new MultiReader(Console.In, telnetReader));
                else
                    Console.SetIn(telnetReader);
        }

        private static void InitConfigFileWatcher()
        {
            // FileSystemWatcher.Path throws for a directory that does not exist, so the directory
            // is created first.
            if (!Directory.Exists(SystemFilePaths.ConfigFileDir))
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            configFileWatcher.Path = SystemFilePaths.ConfigFileDir;
            configFileWatcher.Filter = TelnetConfigFileName;
            // Only name changes are watched, so editing the file's contents does not trigger an
            // update.
            configFileWatcher.NotifyFilter = NotifyFilters.FileName;
            // Each handler re-reads whether the file exists, rather than trusting the kind of
            // event. Events arrive on other threads, hence the lock in UpdateTelnetState.
            configFileWatcher.Created += (sender, args)
                                      => UpdateTelnetState("telnet config file created");
            configFileWatcher.Deleted += (sender, args)
                                      => UpdateTelnetState("telnet config file deleted");
            configFileWatcher.Renamed += (sender, args)
                                      => UpdateTelnetState("telnet config file renamed");
            configFileWatcher.EnableRaisingEvents = true;
        }

        private static void StartTelnet()
        {
            // With no port telnetRunning stays false, so every later update that wants telnet
            // tries again and logs this warning again.
            if (telnetPort != null)
            {
                trace.TraceInformation("Enabling telnet server");
                new TelnetListener(telnetPort.Value);
                consoleOutput.AddWriter(telnetWriter);
                TelnetListener.SetReader(telnetReader);
                telnetRunning = true;
            }
            else
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Cannot start telnet: no port specified");
            }
        }

        private static void StopTelnet()
        {
            if (telnetPort != null)
            {
                trace.TraceInformation("disabling telnet server and disconnecting clients");
                TelnetListener.SetReader(null);
                TelnetListener.StopServer();
                TelnetListener.RemoveAllClients();
                consoleOutput.RemoveWriter(telnetWriter);
            }

            // This is cleared even without a port, so the state always reads as stopped after a
            // stop.
            telnetRunning = false;
        }

        private static void InitInterp(string prompt)
        {
            // The interpreter writes through the same MultiWriter, so its output also reaches
            // telnet clients while telnet runs.
            Singleton<Interp>.Instance.SetWriter(consoleOutput);
            Singleton<Interp>.Instance.RootPrompt = prompt;
            Singleton<SeveritySetter>.Instance.Add(Singleton<Interp>.Instance.Trace);
        }

        private static string EnabledText(bool enabled) => enabled ? "enabled" : "disabled";

        private static void UpdateTelnetState(string reason)
        {
            // Callers include watcher threads and SetTelnetEnabled, and the lock keeps start and
            // stop from overlapping.
            lock (stateLock)
            {
                var fromFile = TelnetEnabledFromFile;
                // Any one source is enough to enable telnet: the always-enabled flag, the config
                // file, or the property.
                var enabled = telnetAlwaysEnabled || fromFile || telnetEnabledProperty == true;
                trace.TraceEvent(TraceEventType.Information,
                                             0,
                                             "update telnet state ({0}): {1} (always enabled: {2}) (from file: {3}) (from property: {4})",
                                             reason,
                                             EnabledText(enabled),
                                             EnabledText(telnetAlwaysEnabled),
                                             EnabledText(fromFile),
                                             telnetEnabledProperty != null ? EnabledText(telnetEnabledProperty.Value) : "unknown");
                // The server starts or stops only on a change of state, so repeated updates with
                // the same result do nothing.
                if (telnetRunning != enabled)
                {
                    if (enabled)
                    {
                        StartTelnet();
                    }
                    else
                    {
                        StopTelnet();
                    }
                }
            }
        }
    }
}
