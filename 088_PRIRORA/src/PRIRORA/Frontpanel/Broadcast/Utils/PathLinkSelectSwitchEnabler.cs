/*
 * Listens to the master PathLink.Mode function through an event control. It adds or removes the
 * PathLink select switch in both the GUI strip and the tile select switch managers. Mode Disabled
 * removes it from both; any other mode adds it once. A flag remembers that it is added, so
 * repeated non-disabled values do not add it again.
 */
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.Frontpanel.Broadcast.Utils
{
    using System;
    using System.Diagnostics;

    using NetworkTypes;
    using AssignerLib;
    using GraphicsAssignerLib.SelectSwitchManager;
    using Severity;

    /// <summary>
    /// Manages enabling and disabling of the Path Link widget as a select switch
    /// using a mode provided by a PathLink.Mode Assigner Control.
    /// </summary>
    public class PathLinkSelectSwitchEnabler
    {
        private static readonly SeverityTraceSource s_log = new SeverityTraceSource("PathLinkSelectSwitchEnabler");

        /// <summary>
        /// True between an Assign and the next Disabled value. It starts false, so the first
        /// non-disabled mode performs the assignment.
        /// </summary>
        private bool m_isPathLinkSelectSwitchEnabled;

        public PathLinkSelectSwitchEnabler()
        {
            AutoEventAssignerControl eventAssignerControl =
                new AutoEventAssignerControl("PathLinkSelectSwitchEnabler", AssignerRegularity.Location, 0, 0);
            // The handler is attached before AssignByName, so a display update raised during the
            // assignment already reaches it.
            eventAssignerControl.DisplayChanged += this.OnPathLinkModeValueChanged;

            Assigner.TheAssigner.AssignByName(eventAssignerControl, "PathLink.Mode", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.Location);
        }

        private void OnPathLinkModeValueChanged(object sender, EventArgs eventArgs)
        {
            if (eventArgs is EnumValueEventArgs<PathLinkMode> enumValueEventArgs)
            {
                if (enumValueEventArgs.EnumValue == PathLinkMode.Disabled)
                {
                    s_log.TraceEvent(TraceEventType.Information, 0, "OnPathLinkModeValueChanged: DeAssign Path Link");
                    // DeAssign runs on every Disabled value, even when the switch is not currently
                    // assigned.
                    GuiStripSelectSwitchManager.Instance.DeAssign("PathLink", 0);
                    TileSelectSwitchManager.Instance.DeAssign("PathLink", 0);

                    this.m_isPathLinkSelectSwitchEnabled = false;
                }
                else if (!this.m_isPathLinkSelectSwitchEnabled)
                {
                    s_log.TraceEvent(TraceEventType.Information, 0, "OnPathLinkModeValueChanged: Assign Path Link.");
                    // Both managers get the same temporary LocalFunction assignment. For example,
                    // going from Disabled to any mode assigns, while a later change between two
                    // non-disabled modes does nothing.
                    GuiStripSelectSwitchManager.Instance.Assign("PathLink", 0, false, SelectSwitchManager.SelectSwitchMode.Temporary, AssignerFunctionLocation.LocalFunction, null, null, null);
                    TileSelectSwitchManager.Instance.Assign("PathLink", 0, false, SelectSwitchManager.SelectSwitchMode.Temporary, AssignerFunctionLocation.LocalFunction, null, null, null);
                    
                    this.m_isPathLinkSelectSwitchEnabled = true;
                }
            }
            else
            {
                // Any other event type leaves both the assignment and the flag unchanged.
                s_log.TraceEvent(TraceEventType.Error, 0, $"OnPathLinkModeValueChanged: EventArgs is wrong type: {eventArgs.GetType()}");
            }
        }
    }
}
