/*
 * Manages a persisted anchor-channel-view toggle and passes its value to the controller's
 * AnchorChannelViewToScreen. A nested assigner function turns switch closures into anchored or
 * unanchored values, using the controller's current screen, and shows them as LED on or off. A
 * separate assigner control gates the toggle: its output validity and LED state feed two flags.
 * Only when both flags are true is the stored value sent and the toggle made valid; otherwise the
 * unanchored Unknown default is sent.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ApplicationViewController
{
    internal class ServerEditor : GenericFunction
    {
        private static readonly SeverityTraceSource This =
            new SeverityTraceSource("ApplicationViewAnchorChannelViewAssignerFunction");

        /// <summary>
        /// Means not anchored, screen Unknown. It is sent whenever the gate is closed, and it is
        /// restored as the value when the control's LED turns off.
        /// </summary>
        private static readonly ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs
            DefaultValue = new ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs(false,
                ScreenID.Unknown);

        private readonly ApplicationViewController m_applicationViewController;
        /// <summary>
        /// Mirrors the control's LED. It stays false until a DisplayChanged with a non-Off status
        /// arrives.
        /// </summary>
        private bool m_anchorChannelViewChannelViewOnOff;
        /// <summary>
        /// True only while the control's output is Valid. While it is false, DisplayChanged events
        /// are dropped entirely.
        /// </summary>
        private bool m_currentDataValid;

        public ServerEditor(string longLabel, AssignerRegularity regularity, int index, int zone,
            ApplicationViewController applicationViewController)
            : base(DefaultValue, false)
        {
            This.TraceEvent(TraceEventType.Verbose, 0, "Creating ApplicationViewAnchorChannelViewAssignerFunction");
            m_applicationViewController = applicationViewController;
            SetFunctions(
                new EditorEventArgs(longLabel, regularity, index, zone,
                    new[] {"ACV1", "AncCV", "Anchor CV"}, this),
                new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.GlobalInformation),
                new NoGenericGrouping(this));

            // The two handlers subscribed here are the only places the gating flags change.
            var rasterDataContext = new AutoEventAssignerControl("RestrictChannelViewControl", AssignerRegularity.Presetable, 0, 0);
            rasterDataContext.DisplayChanged += AnchorChannelViewCtrl_DisplayChanged;
            rasterDataContext.PrepareChanged += AnchorChannelViewCtrl_InputValidityChanged;
        }

        protected override void UpdateHardware()
        {
            // Both flags must hold. For example, valid data with the LED off still sends
            // DefaultValue.
            if (m_currentDataValid && m_anchorChannelViewChannelViewOnOff)
                m_applicationViewController.AnchorChannelViewToScreen(
                    (ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs) CurrentValue);
            else
                m_applicationViewController.AnchorChannelViewToScreen(DefaultValue);
        }

        public ScreenID FormatDeployment()
        {
            This.TraceEvent(TraceEventType.Verbose, 0, "GetScreenIdToLockChannelViewTo called");
            return m_applicationViewController.GetScreenIdToAnchorChannelViewTo();
        }

        private void AnchorChannelViewCtrl_InputValidityChanged(object sender, PrepareEventArgs e)
        {
            m_currentDataValid = e.OutputValid == OutputValidity.Valid;
            // Recomputing validity and refreshing at once means that losing validity immediately
            // sends the default to the controller.
            SetDisableableFunctionValidity();
            RefreshHardware();
        }

        private void AnchorChannelViewCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (!m_currentDataValid)
                return;

            This.TraceEvent(TraceEventType.Verbose, 0, string.Format("RestrictChannelViewCtrl_DisplayChanged called with {0}", e));
            var result = e as LedValueEventArgs;
            if (result == null)
            {
                This.TraceEvent(TraceEventType.Error, 0,
                    "RestrictChannelViewCtrl_DisplayChanged invalid ValueEventArgs supplied");
                return;
            }

            // Any LED status other than Off counts as on. Turning off replaces the stored value
            // with the default instead of refreshing.
            m_anchorChannelViewChannelViewOnOff = result.LedStatus != LedStatus.Off;
            if (m_anchorChannelViewChannelViewOnOff)
                RefreshHardware();
            else
                SetValue(DefaultValue, false);

            This.TraceEvent(TraceEventType.Verbose, 0,
                string.Format("RestrictChannelViewCtrl_DisplayChanged restricted to single channel view {0}",
                    m_anchorChannelViewChannelViewOnOff));


            // Validity is set last, so the toggle is disabled whenever the LED has just gone off.
            SetDisableableFunctionValidity();
        }

        private void SetDisableableFunctionValidity()
        {
            if (m_currentDataValid && m_anchorChannelViewChannelViewOnOff)
                GenericAssignerFunction.SetValidity(true);
            else
                GenericAssignerFunction.SetValidity(false);
        }

        /// <summary>
        /// Toggle assigner function that turns switch input into the owning ServerEditor's anchor
        /// state and shows that state as an LED.
        /// </summary>
        private sealed class EditorEventArgs : GenericAssignerFunction
        {
            private readonly ServerEditor m_anchorChannelViewSwitchAssignerFunction;

            public EditorEventArgs(string longLabel, AssignerRegularity regularity, int index, int zone,
                string[] controlLabels,
                ServerEditor lockToScreenAssignerFunction)
                : base(longLabel, regularity, index, zone, DisplayAs.Toggle, controlLabels,
                    lockToScreenAssignerFunction, DisplayUnits.None)
            {
                This.TraceEvent(TraceEventType.Verbose, 0, "Creating AnchorChannelViewSwitchAssignerFunction");
                m_anchorChannelViewSwitchAssignerFunction = lockToScreenAssignerFunction;
            }

            private static readonly SeverityTraceSource This =
                new SeverityTraceSource("AnchorChannelViewSwitchAssignerFunction");

            public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
                ValueEventArgs currentUngroupedValue,
                ValueEventArgs linkedRawInputVal, out bool ignoreAction)
            {
                This.TraceEvent(TraceEventType.Verbose, 0, string.Format("AnchorChannelViewSwitchAssignerFunction.AssignerAction called with {0}",
                    linkedRawInputVal));
                // The action starts ignored and only a Closed switch clears that. Switch openings
                // and other input types return the current state unchanged.
                ignoreAction = true;

                var currentAnchorChannelViewViewState =
                    (ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs) currentDisplayValue;

                var lockedToScreen = false;
                var screenId = ScreenID.Unknown;
                if (linkedRawInputVal is SwitchValueEventArgs
                    && ((SwitchValueEventArgs) linkedRawInputVal).SwitchValue == SwitchEventType.Closed)
                {
                    // Toggle example: when not anchored, a closure anchors to the screen from
                    // FormatDeployment. When already anchored, a closure yields the unanchored
                    // Unknown state.
                    if (!currentAnchorChannelViewViewState.IsAnchored)
                    {
                        screenId = m_anchorChannelViewSwitchAssignerFunction.FormatDeployment();
                        lockedToScreen = true;
                    }

                    ignoreAction = false;

                    currentAnchorChannelViewViewState =
                        new ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs(
                            lockedToScreen, screenId);
                }

                This.TraceEvent(TraceEventType.Verbose, 0, string.Format(
                    "AnchorChannelViewSwitchAssignerFunction.AssignerAction returning ignore {0}, lockedScreen {1}, anchor {2}",
                    ignoreAction, screenId, lockedToScreen));
                return currentAnchorChannelViewViewState;
            }

            public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal,
                ValueEventArgs currentUngroupedVal,
                ValueEventArgs currentVal)
            {
                // The cast expects the display value to be of the anchor type. Anchored shows LED
                // on, anything else off.
                return ((ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs) currentDisplayVal)
                    .IsAnchored
                    ? (ValueEventArgs) LedValueEventArgs.On
                    : LedValueEventArgs.Off;
            }
        }
    }
}
