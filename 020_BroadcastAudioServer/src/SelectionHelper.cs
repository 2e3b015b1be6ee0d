using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.Snapshotting;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Specifies where and when the IONet configuration is synchronised to file.
    /// </summary>
    internal sealed class SelectionHelper : ISpecifiesFileSync
    {
        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly SeverityTraceSource trace;

        /// <summary>
        /// The directory holding the configuration files.
        /// </summary>
        private static readonly string configFileDirectory;

        /// <summary>
        /// The name part of the configuration file.
        /// </summary>
        private const string IoNetName = "IONet";

        /// <summary>
        /// The extension of the configuration file.
        /// </summary>
        private const string FileExtension = ".xml";

        /// <summary>
        /// The full path of the configuration file.
        /// </summary>
        private readonly string filePath;

        /// <summary>
        /// The control reporting whether a console configuration is in progress.
        /// </summary>
        private readonly AutoEventAssignerControl configInProgressControl;

        /// <summary>
        /// Whether a console configuration is in progress.
        /// </summary>
        private bool configInProgress;

        /// <summary>
        /// Runs once before the first instance, so the directory exists before any file path built
        /// from it is used.
        /// </summary>
        static SelectionHelper()
        {
            trace = new SeverityTraceSource("FileSyncSpecifier", SourceLevels.Information);
            configFileDirectory = SystemFilePaths.ConfigFileDir;
            try
            {
                // A failure is only traced, not rethrown, so a type initialiser exception cannot
                // make the class unusable; later writes to the missing directory may still fail.
                Directory.CreateDirectory(configFileDirectory);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", new object[] { e });
            }
        }

        internal SelectionHelper()
        {
            // Example: an executable named "Server" gives "Server.IONet.xml" inside the config
            // directory.
            filePath = Path.Combine(configFileDirectory, ProcessUtil.ExecutableName + "." + IoNetName + FileExtension);
            // Subscribing before ListEmulator assigns the control means no display change is
            // missed once assignment happens.
            configInProgressControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automation, 0, 0);
            configInProgressControl.DisplayChanged += OnConfigInProgressDisplayChanged;
        }

        /// <summary>
        /// Assigns the control reporting whether a console configuration is in progress.
        /// </summary>
        internal void ListEmulator()
        {
            Assigner.TheAssigner.AssignByName(configInProgressControl, "Console Config In Progress", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.McpTouchScreen);
        }

        /// <summary>
        /// Callback from assigner when the console configuration state changes.
        /// </summary>
        /// <param name="sender"> The event sender. </param>
        /// <param name="eventArgs"> The event arguments. </param>
        private void OnConfigInProgressDisplayChanged(object sender, ValueEventArgs eventArgs)
        {
            var args = eventArgs as LedValueEventArgs;
            // Only a red LED counts as in progress; any other args type or status clears the flag.
            configInProgress = args != null && args.LedStatus == LedStatus.Red;
        }

        /// <summary>
        /// Gets the path of the file to synchronise to.
        /// </summary>
        string ISpecifiesFileSync.FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        /// Gets the synchronisation period.
        /// </summary>
        TimeSpan ISpecifiesFileSync.Period
        {
            get { return TimeSpan.FromSeconds(5); }
        }

        /// <summary>
        /// Gets the number of rotated files kept.
        /// </summary>
        uint ISpecifiesFileSync.RotatedFileCount
        {
            get { return 4; }
        }

        /// <summary>
        /// Gets whether synchronising to file is allowed now.
        /// </summary>
        bool ISpecifiesFileSync.MaySyncToFileNow
        {
            get
            {
                // Each check below vetoes saving; all must pass before the command mode decides.
                if (LifetimeManagement.ApplicationIsInitialising)
                    return false;

                if (configInProgress)
                    return false;

                // Saving is allowed only in the steady Online and Offline modes, never while
                // Loading or Restoring, so a half-applied configuration is not written out.
                switch (Singleton<Project>.Instance.Client.CurrentCommandMode)
                {
                    case CommandMode.Online:
                        return true;
                    case CommandMode.Loading:
                        return false;
                    case CommandMode.Offline:
                        return true;
                    case CommandMode.Restoring:
                        return false;
                    default:
                        // An unknown command mode throws rather than guessing, so adding a mode
                        // forces this switch to be updated.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
