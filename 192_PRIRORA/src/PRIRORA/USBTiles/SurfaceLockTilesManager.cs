/*
 * Drives the device manager's tile lock from an assigner-controlled boolean display value. The
 * constructor creates a static control, attaches its change handler, then assigns the control by
 * name to "TileSurfaceLockMode" on the display client. Each later change that reaches the handler
 * locks the tiles when true and unlocks them when false.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.DeviceManagement;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class SurfaceLockTilesManager
    {
        private readonly EventAssignerControl controlSurfaceLockDisplay;

        public SurfaceLockTilesManager()
        {
            controlSurfaceLockDisplay = new EventAssignerControl("ControlSurfaceLockState", AssignerRegularity.Static, 0, 0);
            // Attached before the assignment, so a change raised from then on reaches the handler.
            controlSurfaceLockDisplay.DisplayChanged += ChangeControlSurfaceLockState;
            AssignerLib.Assigner.TheAssigner.AssignByName(controlSurfaceLockDisplay, "TileSurfaceLockMode", AssignerRegularity.Static, 0, 0, AssignerFunctionLocation.DisplayClient);
        }
        private static readonly SeverityTraceSource tileModalDisplayTS = new SeverityTraceSource("LockTilesModalDialogDisplay", SourceLevels.Information);
        private void ChangeControlSurfaceLockState(object sender, ValueEventArgs e)
        {
            if (e is BoolValueEventArgs boolValue)
            {
                if (boolValue.BoolValue)
                {
                    tileModalDisplayTS.TraceEvent(TraceEventType.Information, 0, "Locking surface.");
                    PriroraDeviceManager.Instance.LockTiles();
                }
                else
                {
                    tileModalDisplayTS.TraceEvent(TraceEventType.Information, 0, "Unlocking surface");
                    PriroraDeviceManager.Instance.UnlockTiles();
                }
            }
            else
            {
                // A non-boolean argument leaves the tile lock state as it is and is only logged at
                // warning level.
                tileModalDisplayTS.TraceEvent(TraceEventType.Warning, 0, string.Format("Surface lock received unexpected arg type: {0}", e));
            }
        }
    }
}
