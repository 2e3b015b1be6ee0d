using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Keeps track of which strips are locked to which path
    /// </summary>
    public class PathLockManager : Singleton<PathLockManager>
    {
        /// <summary>
        /// Instructs which of the regularities supports locking
        /// </summary>
        private const AssignerRegularity SupportedRegularity = AssignerRegularity.BayPair;

        /// <summary>
        /// The last line of defence against double locking (if
        /// spill and strip switches are pressed close together)
        /// </summary>
        private const int Hysterisis = 1;

        /// <summary>
        /// The regularity and regular each locked strip is locked to.
        /// </summary>
        private Dictionary<int, RegularAndRegularity> LastKnownLockStates = new Dictionary<int, RegularAndRegularity>();

        /// <summary>
        /// The trace source used for debugging
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathLockManager", SourceLevels.Warning);

        /// <summary>
        /// An event fired whenever a strip changes its lock state.
        /// </summary>
        public event OnPathLock OnPathLockEvent;

        /// <summary>
        /// A cached arguments
        /// </summary>
        private static readonly RegularityRegularValueEventArgs UnlockedArgs = new RegularityRegularValueEventArgs(AssignerRegularity.Undefined, 0);

        /// <summary>
        /// One control per physical surface strip, keyed by its regular; lock and unlock are sent
        /// through these, and the resulting state comes back through DisplayChanged.
        /// </summary>
        private Dictionary<int, EventAssignerControl> LockPathControls = new Dictionary<int, EventAssignerControl>();

        /// <summary>
        /// Constructs a new instance of the PathLockManager
        /// </summary>
        public PathLockManager()
        {
            s_trace.TraceEvent(TraceEventType.Information,0, "Creating PathLockManager");
            LayerManager.OnTileLayerUpdated += HandleTileLayerUpdated;

            foreach (var screenRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PhysicalSurface))
            {
                var func = new EventAssignerControl("PathLockFunctions.PathLockedCtrl", AssignerRegularity.PhysicalSurface, screenRegular, 0);
                // Lock state is recorded only when the control's display changes, not when Send is
                // called, so LastKnownLockStates follows what the control reports.
                func.DisplayChanged += HandleLockPathDisplayChanged;

                AssignerLib.Assigner.TheAssigner.AssignByName(func,
                    function: "PathLockFunctions.PathLockedFunc",
                    regularity: AssignerRegularity.PhysicalSurface, regular: screenRegular, part: 0, location: AssignerFunctionLocation.AllWalls);

                LockPathControls.Add(screenRegular, func);
            }

            var cmdStrip = new CmdLevel("PathLock", "Path Lock manager commands");

            cmdStrip.AddCmd(new Cmd("List", @"Lists the strip indexes and the regularity/regular stored", ListCommand));
            cmdStrip.AddCmd(new Cmd("Lock", "Lock strip with specific index ", LockCommand,
                new MandatoryArgument("Strip", "Strip index to lock"),
                new OptionalArgument("Regularity", "Regularity to lock"),
                new OptionalArgument("Regular", "Regular to lock")));
            cmdStrip.AddCmd(new Cmd("Unlock", "Unlock strip with specific index", UnlockCommand, new MandatoryArgument("Strip", "Strip index to unlock")));
            cmdStrip.AddCmd(new Cmd("LockAll", "Locks all strips", LockAllCommand));
            cmdStrip.AddCmd(new Cmd("UnlockAll", "Unlocks all strips", UnlockAllCommand));
            cmdStrip.AddCmd(new Cmd("LockTest", "Locks every 5th strip", LockTestCommand));

            Interp.Instance.AddCmd(cmdStrip);
        }

        /// <summary>
        /// Creates or updates the pathlock layer when a user layer is updated
        /// </summary>
        private void HandleTileLayerUpdated(string layerName)
        {
            // The trailing space makes only names of the form "<user layer metadata name> ..."
            // match, not other names that merely start with the same text.
            if (layerName.StartsWith(LayerManager.s_userLayerMetadataName + " "))
            {
                var bayRegular = LayerManager.Instance.AttachPlugin(layerName);
                PathLockLayerManager.Instance.AddOrUpdatePathLockLayerForBay(layerName, bayRegular);
            }
        }

        /// <summary>
        /// Records the lock state shown by a lock path control
        /// </summary>
        private void HandleLockPathDisplayChanged(object sender, ValueEventArgs e)
        {
            var pathArgs = e as RegularityRegularValueEventArgs;
            var sourceCtrl = sender as EventAssignerControl;

            if (pathArgs == null || sourceCtrl == null)
            {
                PriroraAssert.Assert(false,
                    "lockPathCtrl_DisplayChanged got pathArgs " + pathArgs +
                    ", sourceCtrl " + sourceCtrl);
                return;
            }

            int stripRegular = sourceCtrl.Regular;

            if (!IsValidStripAddress(stripRegular))
            {
                return;
            }

            // Any value other than Undefined with regular 0 counts as a lock; a lock to exactly
            // that pair is treated as an unlock and its entry is removed.
            var lockValueChanged = pathArgs.Regularity != UnlockedArgs.Regularity || pathArgs.Regular != UnlockedArgs.Regular;

            if (lockValueChanged)
            {
                LastKnownLockStates[stripRegular] = new RegularAndRegularity(pathArgs.Regularity, pathArgs.Regular);
            }
            else
            {
                LastKnownLockStates.Remove(stripRegular);
            }

            // Listeners are told after the dictionary is updated, so a handler that calls
            // IsStripLocked or GetLockedPath sees the new state.
            OnPathLockEvent?.Invoke(stripRegular, lockValueChanged);
        }

        /// <summary>
        /// Checks that the given value is valid
        /// </summary>
        /// <param name="stripRegular">The 1-based physical strip index</param>
        /// <returns>A boolean indicating whether the controller supports the given strip regular</returns>
        private bool IsValidStripAddress(int stripRegular)
        {
            // Both bounds are inclusive, so the minimum and maximum surface regulars are
            // themselves valid.
            return stripRegular >= AssignerRegularityHelper.Min(AssignerRegularity.PhysicalSurface) &&
                   !(stripRegular > AssignerRegularityHelper.Max(AssignerRegularity.PhysicalSurface));
        }

        /// <summary>
        /// Checks whether a given strip is currently locked
        /// </summary>
        /// <param name="stripRegular">The strip to check</param>
        /// <returns>A bool indicating the status of the strip</returns>
        public bool IsStripLocked(int stripRegular)
        {
            if (!IsValidStripAddress(stripRegular))
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Trying to check lock state of invalid strip {0}", stripRegular);
                return false;
            }

            if (!LastKnownLockStates.TryGetValue(stripRegular, out var argsForSource))
            {
                return false;
            }

            var result = argsForSource.Regularity != UnlockedArgs.Regularity || argsForSource.Regular != UnlockedArgs.Regular;
            return result;
        }

        /// <summary>
        /// Sets the pathlock of a strip to a given address by sending a lock value to a given tile
        /// </summary>
        /// <param name="stripRegular">The address of the tile to apply the pathlock to</param>
        /// <param name="lockPathRegularity">The pathlock regularity</param>
        /// <param name="lockPathRegular">The pathlock regular</param>
        public void LockStripToPath(int stripRegular, AssignerRegularity lockPathRegularity, int lockPathRegular)
        {
            if (!IsValidStripAddress(stripRegular))
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Trying to lock invalid strip {0} to {1} {2}", stripRegular, lockPathRegularity, lockPathRegular);
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, @"PLM: Locking {0} to {1} {2}", stripRegular, lockPathRegularity, lockPathRegular);
            var lockValue = new RegularityRegularValueEventArgs(lockPathRegularity, lockPathRegular);
            // The strip is not marked locked here; that only happens when the control reports the
            // new value back through HandleLockPathDisplayChanged.
            LockPathControls[stripRegular].Send(lockValue);
        }

        /// <summary>
        /// Unlocks a given strip
        /// </summary>
        /// <param name="stripRegular">The physical strip index to unlock</param>
        public void UnlockStrip(int stripRegular)
        {
            if (!IsValidStripAddress(stripRegular))
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Trying to unlock invalid strip {0}", stripRegular);
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, @"PLM: Unlocking {0}", stripRegular);
            LockPathControls[stripRegular].Send(UnlockedArgs);
        }

        /// <summary>
        /// Gets the Lock / Unlock status for a given strip & path index
        /// </summary>
        /// <param name="indexIntoLayer">The index of the strip into the bank</param>
        /// <param name="bayRegular">The 1 based regular of the bay currently being display</param>
        /// <param name="lockedPathRegularity">The pathlock regularity (undefined if not Locked)</param>
        /// <param name="lockedPathRegular">The pathlock regular (undefined if not locked)</param>
        /// <returns>Whether the strip is locked.</returns>
        public bool GetLockedPath(int indexIntoLayer, int bayRegular, out AssignerRegularity lockedPathRegularity,
            out int lockedPathRegular)
        {
            // Only bays within the groupable range can hold locked strips
            if (bayRegular >= AssignerRegularityHelper.Min(AssignerRegularity.BayGroup) && bayRegular <= AssignerRegularityHelper.Max(AssignerRegularity.BayGroup))
            {
                // Wraps the layer index into the 16-strip block of a bay; for example index 21 on
                // bay 3 gives 21 % 16 + 32 + 1 = 38.
                var stripIndex = indexIntoLayer % 16; // 0 to 15
                var offset = GetStripOffsetFromBayRegular(bayRegular); // gives the strip of the physical strip a given strip represents
                var physicalStripRegular = stripIndex + offset + 1; // +1 because offset is 0-based but referenced table will be 1-based

                if (!IsStripLocked(physicalStripRegular))
                {
                    lockedPathRegularity = AssignerRegularity.Undefined;
                    lockedPathRegular = 0;
                    return false;
                }

                // This lookup repeats the one in IsStripLocked, so the final return below is
                // reached only for bays outside the range or when the strip is not locked.
                if (LastKnownLockStates.TryGetValue(physicalStripRegular, out var regularAndRegularity))
                {
                    lockedPathRegularity = regularAndRegularity.Regularity;
                    lockedPathRegular = regularAndRegularity.Regular;
                    return true;
                }
            }

            lockedPathRegularity = AssignerRegularity.Undefined;
            lockedPathRegular = 0;
            return false;
        }

        public static int GetStripOffsetFromBayRegular(int bayRegular)
        {
            // Bays are 1-based blocks of 16 strips; for example bay 3 gives offset 32, which
            // covers strips 33 to 48.
            return (bayRegular - 1) * 16;
        }

        public static int GetBayRegularFromStripRegular(int stripRegular)
        {
            // This is the inverse of the offset above; for example strips 33 to 48 all give bay 3,
            // and strip 0 gives bay 1 because integer division truncates toward zero.
            return (stripRegular - 1) / 16 + 1;
        }

        private void LockCommand(UserArgumentValues argumentValues)
        {
            if (!argumentValues.GetInt32ValueForArgument("Strip", out var stripRegular))
            {
                Console.WriteLine("Invalid arguments");
                return;
            }

            if (stripRegular < AssignerRegularityHelper.Min(AssignerRegularity.PhysicalSurface) ||
                stripRegular > AssignerRegularityHelper.Max(AssignerRegularity.PhysicalSurface))
            {
                Console.WriteLine("Invalid strip {0}", stripRegular);
                return;
            }

            // Without both optional arguments, the lock is sent as the unlocked value, so "Lock
            // <strip>" on its own clears the strip.
            var regularity = UnlockedArgs.Regularity;
            var regular = UnlockedArgs.Regular;

            if (argumentValues.ArgumentIsPresent("Regularity") && argumentValues.ArgumentIsPresent("Regular"))
            {
                // The return values are ignored, so an unparsable Regularity or Regular is still
                // passed on to LockStripToPath.
                argumentValues.GetEnumValueForArgument("Regularity", out regularity);
                argumentValues.GetInt32ValueForArgument("Regular", out regular);
            }

            LockStripToPath(stripRegular, regularity, regular);
        }

        private void UnlockCommand(UserArgumentValues argumentValues)
        {
            if (!argumentValues.GetInt32ValueForArgument("Strip", out var stripRegular))
            {
                Console.WriteLine("Invalid arguments");
                return;
            }

            if (stripRegular < AssignerRegularityHelper.Min(AssignerRegularity.PhysicalSurface) ||
                stripRegular > AssignerRegularityHelper.Max(AssignerRegularity.PhysicalSurface))
            {
                Console.WriteLine("Invalid strip {0}", stripRegular);
                return;
            }
            
            UnlockStrip(stripRegular);
        }

        private void ListCommand()
        {
            Console.WriteLine("Listing locked Paths");

            foreach (var stripAddress in LastKnownLockStates)
            {
                Console.WriteLine("Strip {0} has regularity {1} {2}",
                    stripAddress.Key,
                    stripAddress.Value.Regularity,
                    stripAddress.Value.Regular);
            }

            Console.WriteLine("Done.");
        }

        private void LockAllCommand()
        {
            foreach (var screenRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PhysicalSurface))
            {
                LockStripToPath(screenRegular, AssignerRegularity.BayPair, 1);
            }

            // Listing right away may not show the new locks yet, because states are recorded only
            // when the controls report back.
            ListCommand();
        }

        private void UnlockAllCommand()
        {
            foreach (var screenRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PhysicalSurface))
            {
                UnlockStrip(screenRegular);
            }

            ListCommand();
        }

        private void LockTestCommand()
        {
            // Locks the minimum strip and every fifth strip after it, all to BayPair 1.
            for(var i = AssignerRegularityHelper.Min(AssignerRegularity.PhysicalSurface); 
                i <= AssignerRegularityHelper.Max(AssignerRegularity.PhysicalSurface); 
                i += 5)
            {
                LockStripToPath(i, AssignerRegularity.BayPair, 1);
            }

            ListCommand();
        }

        /// <summary>
        /// A delegate called when a given strip is locked or unlocked
        /// </summary>
        public delegate void OnPathLock(int stripRegular, bool isLocked);
    }
}
