/*
 * Path-lock function whose value is a regularity and regular, where 0,0 means no lock. Each
 * UpdateHardware call assigns an internal control either to the "PathInUse" system function of the
 * locked path or, when unlocked, to the assigner's no-function. The control's display events drive
 * SelectAssembly: any LED status other than Enabled makes the PathLockManager unlock the strip
 * numbered by this function's own regular.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.GraphicsAssignerLib
{
    public class PathLockedRegularityRegularFunction : RegularityRegularGenericFunction
    {
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathLockedRegularityRegularFunction", SourceLevels.Warning);

        /// <summary>
        /// Sentinel value for "no lock"; UpdateHardware compares only its regularity.
        /// </summary>
        public static readonly RegularityRegularValueEventArgs NoAssignmentValue = new RegularityRegularValueEventArgs(0, 0);

        private readonly EventAssignerControl pathLockedControl;

        /// <summary>
        /// Starts with no assignment. The index is passed both to the assigner function and to the
        /// internal control.
        /// </summary>
        public PathLockedRegularityRegularFunction(string name, AssignerRegularity regularity, int regular, int index) : base(NoAssignmentValue, null)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Creating PathLockedRegularityRegularFunction {0} for {1} {2}", name, regularity, regular);

            // Legends are a short form and a long form; storage and grouping are built with this
            // object as their owner.
            SetFunctions(new RegularityRegularGenericAssignerFunction(name, regularity, regular, index, new string[] { "P Lk", "Path Lock" }, this, DisplayAs.PathLock), new ClearOnlyShowfileStorageGenericStorage(this, GenericStorageProjectItemType.PathLock), new NoGenericGrouping(this));
            pathLockedControl = new EventAssignerControl("PathLockPathInUseControl", regularity, regular, index);
            // Fires for displays from whichever function the control is currently assigned to.
            pathLockedControl.DisplayChanged += SelectAssembly;
        }

        private void SelectAssembly(object sender, ValueEventArgs display)
        {
            // Display values other than LED values are ignored.
            var ledValueEventArgs = display as LedValueEventArgs;
            if (ledValueEventArgs == null)
            {
                return;
            }

            // Any LED status other than Enabled, from the currently assigned path's in-use
            // function, unlocks the strip.
            if(ledValueEventArgs.LedStatus != LedStatus.Enabled)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Unlocking strip {0} because path {1} {2} is no longer valid", GenericAssignerFunction.Regular, CurrentRegularityRegularValue.Regularity, CurrentRegularityRegularValue.Regular);
                Singleton<PathLockManager>.Instance.UnlockStrip(GenericAssignerFunction.Regular);
            }
        }

        protected override void UpdateHardware()
        {
            // Locked is decided by regularity alone, so a value that has the sentinel's regularity
            // but a nonzero regular still counts as unlocked.
            bool isLocked = CurrentRegularityRegularValue.Regularity != NoAssignmentValue.Regularity;

            s_trace.TraceEvent(TraceEventType.Information, 0, "received {0} {1}. Is path Locked {2}", CurrentRegularityRegularValue.Regularity, CurrentRegularityRegularValue.Regular, isLocked);
            if (isLocked)
            {
                // Uses the locked regularity and regular with index 0 at the system location.
                AssignerLib.Assigner.TheAssigner.AssignByName(pathLockedControl, "PathInUse", CurrentRegularityRegularValue.Regularity, CurrentRegularityRegularValue.Regular, 0, AssignerFunctionLocation.System);
            }
            else
            {
                AssignerLib.Assigner.TheAssigner.AssignById(pathLockedControl, AssignerLib.Assigner.TheAssigner.NoFunction.Id, AssignerFunctionLocation.Physical);
            }
        }
    }

}
