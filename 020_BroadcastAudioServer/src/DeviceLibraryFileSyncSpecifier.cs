/*
 * Supplies the sync settings for a per-executable XML library file: its path, a fixed 5-second
 * period, 4 rotated copies, and a gate that decides whether the file may be written now. The
 * directory is resolved and created once in the static constructor, and each instance builds its
 * file path from it. A "Console Config In Progress" assigner control feeds the gate: its display
 * changes set `_serialised`, and while that is set no sync is allowed. The gate also refuses syncs
 * during application initialisation and otherwise decides by the project client's current command
 * mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.Snapshotting;
using PRIRORA.TalbeVik;

namespace BroadcastAudioServer
{
    // 081 and 005 also declare namespaces Project and Assigner; ProcessUtil is also TalbeVik's.
    using Project = PRIRORA.ProjectLib.Project;
    using Assigner = PRIRORA.AssignerLib.Assigner;
    using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
    /// <summary>
    /// Configures file for syncing the device library.
    /// </summary>
    internal sealed class DeviceLibraryFileSyncSpecifier : ISpecifiesFileSync
    {
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("FileSyncSpecifier", SourceLevels.Information);

        private static readonly string LibraryFileDir;
        
        private readonly string LibraryFile;
        private const string LibraryFileSuffix = "IONet";
        private const string LibraryFileExt = ".xml";

        private readonly AutoEventAssignerControl configInProgressControl;

        private bool _serialised;

        static DeviceLibraryFileSyncSpecifier()
        {
            // Ensure directory exists (if possible) to store library files in.
            LibraryFileDir = SystemFilePaths.ConfigFileDir;
            // A failure here is only logged, so the type still loads and instances still build
            // paths under a directory that may not exist.
            try
            {
                Directory.CreateDirectory(LibraryFileDir);
            }
            catch (Exception ex)
            {
                Log.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", ex);
            }
        }

#region Constructor

        /// <summary>
        /// The file name is the executable name followed by ".IONet.xml", placed in LibraryFileDir;
        /// for an executable named Server the path ends in Server.IONet.xml.
        /// </summary>
        internal DeviceLibraryFileSyncSpecifier()
        {
            // Based on the executable name append an additional suffix and extension
            LibraryFile = Path.Combine(LibraryFileDir, ProcessUtil.ExecutableName + "." + LibraryFileSuffix + LibraryFileExt);

            // Display changes on this control are the only thing that updates _serialised, which
            // MaySyncToFileNow reads.
            configInProgressControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automation);
            configInProgressControl.DisplayChanged += controlDisplaysChanged;
        }        

        /// <summary>
        /// Binds the control made in the constructor to the global "Console Config In Progress"
        /// function at indices 0, 0, handled locally.
        /// </summary>
        internal void InsertEditor()
        {
            Assigner.TheAssigner.AssignByName(configInProgressControl, "Console Config In Progress", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);
        }

        private void controlDisplaysChanged(object sender, ValueEventArgs e)
        {
            LedValueEventArgs newDisplay = e as LedValueEventArgs;
            // Only an LED event with status On sets the flag; an LED Off event, or args of any
            // other type, clears it.
            _serialised = newDisplay != null && newDisplay.LedStatus == LedStatus.On;
        }

#endregion

#region ISpecifiesFileSync Members

        /// <summary>
        /// Full path to the file to be synced to the TE.
        /// </summary>
        string ISpecifiesFileSync.FilePath
        {
            get { return LibraryFile; }
        }

        /// <summary>
        /// Amount of time between successive syncs.
        /// </summary>
        TimeSpan ISpecifiesFileSync.Period
        {
            get { return TimeSpan.FromSeconds(5); }
        }

        /// <summary>
        /// Number of rotated library files to keep.
        /// </summary>
        uint ISpecifiesFileSync.RotatedFileCount
        {
            get { return 4; }
        }

        /// <summary>
        /// Determines if file sync may proceed.
        /// </summary>
        bool ISpecifiesFileSync.MaySyncToFileNow
        {
            get
            {
                // Checks run in order, so initialisation or a lit config-in-progress LED blocks
                // the sync before the command mode is read.
                if(LifetimeManagement.ApplicationIsInitialising)
                {
                    return false;
                }
                if(_serialised)
                {
                    return false;
                }
                CommandMode currentCommandMode = Singleton<Project>.Instance.Client.CurrentCommandMode;
                // Reset and Save allow the sync, Load and Shutdown block it, and any other mode
                // makes this getter throw ArgumentOutOfRangeException.
                switch (currentCommandMode)
                {
                    case CommandMode.Reset:
                        return true;                    
                    case CommandMode.Load:
                        return false;
                    case CommandMode.Save:
                        return true;                    
                    case CommandMode.Shutdown:
                        return false;                                       
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

#endregion
    }
}
