using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
    /// <summary>
    /// Helper class to create view of drives and their state
    /// </summary>
    internal class DockingPaneStreamPluginEventArgs
    {
        #region Public Interface
        public DockingPaneStreamPluginEventArgs(    )
        {
        }

        /// <summary>
        /// Finds the C:\ entry and fixes the Windows and system drives. Must run before
        /// DeployFunction, ListDeployment or any drive naming, or those see null. Throws
        /// InvalidOperationException when no drive is named C:\.
        /// </summary>
        public void TestNode(    )
        {
            var drives = DriveInfo.GetDrives();
            var windowsCPos = Array.FindIndex(drives, di => di.Name == @"C:\");

            if ( windowsCPos < 0 )
            {
                traceSource.TraceEvent(TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
                throw new InvalidOperationException("Cannot find C: disk drive!");
            }

            this.windowsDrive = drives[windowsCPos];

            // on a terminal server, ghost drive is present in place of Windows drive
            // mapped to C: but with a different name
            if ( ProcessUtil.SoftwarePlatform == SoftwarePlatform.TerminalServer )
            {
                // On a terminal server the system drive is taken as the entry right after C:\ in
                // the order DriveInfo.GetDrives returns, so this depends on that order.
                this.systemDrive = drives[windowsCPos + 1];
            }
            else
            {
                this.systemDrive = this.windowsDrive;
            }
        }

        /// <summary>
        /// Name of the C: drive as DriveInfo reports it, e.g. "C:\".
        /// </summary>
        public string DeployFunction
        {
            get
            {
                return this.windowsDrive.Name;
            }
        }

        public string ListDeployment
        {
            get
            {
                return this.systemDrive.Name;
            }
        }

        /// <summary>
        /// Get user name fof the drive specified by by name.
        /// Example of a name: "C:"
        /// </summary>
        public string InsertEditor( string driveName )
        {
            // The lookup uses only the first two characters, so "C:" and "C:\" find the same
            // entry. A name shorter than two characters throws. Untracked drives get "DSK".
            lock ( this.driveLock )
            {
                DriveStatusInfo state;
                if ( this.driveStates.TryGetValue(GetDriveKey(driveName), out state) )
                {
                    return state.UserName;
                }
            }
            return defaultDriveName;
        }

        /// <summary>
        /// Rechecks every tracked drive under the lock, then returns only the available ones. The
        /// list is new, but its entries are the shared state objects.
        /// </summary>
        public List<DriveStatusInfo> DisposeSymbol(    )
        {
            lock ( this.driveLock )
            {
                this.driveStates.Values.ForEach(
                    this.RefreshAvailability
                    );

                return
                    this.driveStates.Values.Where(
                        state => state.IsAvailable
                        ).ToList();
            }
        }

        /// <summary>
        /// Marks all drives unavailable. Entries are never removed, so a drive keeps its display
        /// name if it comes back.
        /// </summary>
        public void UpdateReference(    )
        {
            lock ( this.driveLock )
            {
                foreach ( var item in this.driveStates )
                {
                    item.Value.IsAvailable = false;
                }
            }
        }

        public void CopyOptions(    )
        {
            // Reset first so drives no longer returned by GetDrives stay unavailable after the
            // rescan.
            this.UpdateReference();

            lock ( this.driveLock )
            {
                foreach ( var drive in DriveInfo.GetDrives() )
                {
                    this.UpdateDrive(drive);
                }
            }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Caller must hold driveLock. Exceptions are traced and swallowed so one failing drive
        /// does not stop the rest of the scan.
        /// </summary>
        private void UpdateDrive( DriveInfo drive )
        {
            try
            {
                if ( traceSource.Switch.ShouldTrace(TraceEventType.Information) )
                {
                    traceSource.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "UpdateDrive called with type={0} name={1} isready={2}",
                        drive.DriveType,
                        drive.Name,
                        drive.IsReady
                        );
                }
                string key = GetDriveKey(drive.Name);
                // A known drive keeps its UserName; only its DriveInfo and availability are
                // refreshed.
                if ( this.driveStates.ContainsKey(key) )
                {
                    this.driveStates[key].SystemDriveInfo = drive;
                    this.driveStates[key].IsAvailable = this.IsDriveAvailable(drive);
                    traceSource.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "UpdateDrive updated {0} {1} {2}",
                        this.driveStates[key].SystemDriveInfo.Name,
                        this.driveStates[key].UserName,
                        this.driveStates[key].IsAvailable
                        );
                }
                else
                {
                    // The name is computed before the entry is stored, so the count excludes this
                    // drive. With two removable drives already tracked, the next one becomes
                    // "USB3".
                    var newState =
                        new DriveStatusInfo( drive )
                        {
                            UserName = this.GetDriveUserName( drive ),
                            IsAvailable = IsDriveAvailable(drive)
                        };
                    this.driveStates[key] = newState;
                    traceSource.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "UpdateDrive added {0} {1}",
                        newState.SystemDriveInfo.Name,
                        newState.UserName
                        );
                }
            }
            catch ( Exception x )
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "UpdateDrive threw {0}",
                    x
                    );
            }
        }

        private string GetDriveTypeName( DriveType driveType )
        {
            switch ( driveType )
            {
                case DriveType.Fixed:
                    return hardDriveName;
                case DriveType.Network:
                    return @"NET";
                case DriveType.Removable:
                    return @"USB";
                case DriveType.CDRom:
                    return @"CD";

                default:
                    return defaultDriveName;
            }
        }

        private string GetDriveUserName( DriveInfo drive )
        {
            // Counts all tracked drives of this type, available or not, so numbers are not reused
            // while the instance lives.
            var ofs = this.CountDrivesOfType(drive.DriveType) + 1;

            if ( drive.DriveType == DriveType.Fixed )
            {
                // On a terminal server the real C: becomes "SYS" and the substitute system drive
                // becomes "HD". Elsewhere C: is "HD" and other fixed drives get "HD" plus a
                // number.
                if ( ProcessUtil.SoftwarePlatform == SoftwarePlatform.TerminalServer &&
                    drive.Name == this.DeployFunction )
                {
                    return sysDriveName;                              // regular windows drive on Terminal Server
                }
                else if ( drive.Name == this.ListDeployment )
                {
                    return hardDriveName;          // C drive or windows drive on Terminal Server
                }
            }

            return this.GetDriveTypeName(drive.DriveType) + ofs.ToString();
        }

        private int CountDrivesOfType( DriveType driveType )
        {
            // functor to count drives that satisfy given predicate

            var fct = new DriveTypeMatcher { driveType = driveType };

            // Uses the type recorded when the entry was added, not the current DriveInfo.
            return this.driveStates.Values.Count( fct.Matches );
        }

        private bool IsDriveAvailable(DriveInfo drive)
        {
            // ignore network drives which are not currently available because
            // we cannot check disk state.
            try
            {
                bool removable = (drive.DriveType == DriveType.Removable);
                bool hard = false;
                if ( ProcessUtil.SoftwarePlatform == SoftwarePlatform.TerminalServer )
                {
                    // we are concerned about windows disks only, one of them is represented on
                    // Terminal Server by a volume mounted by the Terminal Server.
                    hard = (drive.DriveType == DriveType.Fixed) && (drive.Name == this.systemDrive.Name);
                }
                else 
                {
                    // Off a terminal server, fixed drives whose root is read-only are not counted
                    // as usable.
                    hard = (drive.DriveType == DriveType.Fixed) && ((drive.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0);
                }

                // Since C# uses lazy evaluation we will not touch network drive info if it is not ready yet.
                bool network = (drive.DriveType == DriveType.Network);
                // IsReady is evaluated only when the type test passes, so it is not queried for
                // other drive types.
                return (removable || hard || network) && drive.IsReady;
            }
            catch (Exception)
            {}

            // Any exception while probing means the drive is reported unavailable.
            return false;
        }

        // Converts drive name to a dictionary item key
        private string GetDriveKey( string driveName )
        {
            // E.g. "D:\" becomes "D:". Assumes names that start with a drive letter.
            return driveName.Substring(0, 2);          // only work for drives whose names start with the drive letter, such as C: (any other valid names?)
        }

        private void RefreshAvailability( DriveStatusInfo state )
        {
            state.IsAvailable = this.IsDriveAvailable(state.SystemDriveInfo);
        }
        #endregion
        #region drive constants
        // drive type constants.
        private const string hardDriveName = @"HD";
        private const string defaultDriveName = @"DSK";
        private const string sysDriveName = @"SYS";
        #endregion

        #region private data members

        private DriveInfo windowsDrive = null;
        private DriveInfo systemDrive = null;
        private readonly Dictionary<string, DriveStatusInfo> driveStates = new Dictionary<string, DriveStatusInfo>();
        private readonly object driveLock = new object();

        #endregion

        #region drive status trace switch
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("CurrentDrives");
        #endregion

        #region drive type matcher helper class

        private sealed class DriveTypeMatcher
        {
            public DriveType driveType;

            internal bool Matches( DriveStatusInfo state )
            {
                return state.AddedDriveType == this.driveType;
            }
        }

        #endregion
    }
} // end of TalbeVik.Platform namespace
