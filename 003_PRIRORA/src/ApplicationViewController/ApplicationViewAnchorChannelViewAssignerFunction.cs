/*
 * Drives a switch-style assigner function that anchors the channel view to a screen. A switch-on
 * press on the nested switch function toggles between two values: anchored to the screen the
 * controller reports, and not anchored. That function's LED mirrors whichever value is current. A
 * separate restrict channel view control supplies two flags, output validity and LED state. Only
 * when both are set is the function enabled and its current value passed to the controller through
 * UpdateHardware; otherwise the controller is sent the not-anchored value.
 */
using System;
using System.Diagnostics;
using PRIRORA.ApplicationViewController;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace ApplicationViewController
{
    /// <summary>
    /// Assigner function that allows a user to anchor the system editors to the current active's screen
    /// </summary>
    internal class ApplicationViewAnchorChannelViewAssignerFunction : PRIRORA.GenericFunctionLib.GenericFunction
    {
        #region constructors
        /// <summary>
        /// Our constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="index"></param>
        /// <param name="subIndex"></param>
        /// <param name="applicationViewController"></param>
        public ApplicationViewAnchorChannelViewAssignerFunction(string name, AssignerRegularity type, int index, int subIndex,
                                        PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController)
            : base(notAnchoredValue, false)
        {
            ViewStructureSource.TraceEvent(TraceEventType.Verbose, 0, "Creating ApplicationViewAnchorChannelViewAssignerFunction");

            this.applicationViewController = applicationViewController;

            // Registers the nested switch function, which turns presses into anchor values, along
            // with show-file storage of item type Show and no grouping.
            SetFunctions(new AnchorChannelViewSwitchAssignerFunction(name, type, index, subIndex, new[] { "ACV1", "AncCV", "Anchor CV" }, this), new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.Show), new NoGenericGrouping(this));

            // The restrict channel view control is the source of both gating flags: PrepareChanged
            // sets isOutputValid and DisplayChanged sets isAnchorLedOn.
            var screenAssigner = new AutoEventAssignerControl("RestrictChannelViewControl", AssignerRegularity.Anchored, 0, 0);
            screenAssigner.DisplayChanged += RestrictChannelViewCtrl_DisplayChanged;
            screenAssigner.PrepareChanged += RestrictChannelViewCtrl_PrepareChanged;
        }
        #endregion

        #region fields
        private static readonly SeverityTraceSource ViewStructureSource = new SeverityTraceSource("ApplicationViewAnchorChannelViewAssignerFunction");
        private readonly PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController;
        /// <summary>
        /// Both flags start false, so until the restrict control reports valid output and a lit
        /// LED, UpdateHardware only ever sends notAnchoredValue.
        /// </summary>
        private bool isAnchorLedOn;
        private bool isOutputValid;
        #endregion

        #region source
        /// <summary>
        /// Shared not-anchored value (not anchored, ScreenNone). It is the starting value given to
        /// the base, what UpdateHardware sends while gated off, and the value set when the LED goes
        /// off.
        /// </summary>
        private static readonly ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs notAnchoredValue = new ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs(false, ScreenID.ScreenNone);
        #endregion

        /// <summary>
        /// Assigner function has been updated, send it to the system
        /// </summary>
        protected override void UpdateHardware()
        {
            // Both gates must hold before the current value reaches the controller; the cast
            // expects the current value to be of the anchor args type.
            if (isOutputValid && isAnchorLedOn)
                applicationViewController.AnchorChannelViewToScreen((ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs)CurrentValue);
            else
                applicationViewController.AnchorChannelViewToScreen(notAnchoredValue);
        }

        /// <summary>
        /// Get the screen to which the channel view should be anchored
        /// </summary>
        /// <returns></returns>
        public ScreenID GetScreenIdToLockChannelViewTo()
        {
            ViewStructureSource.TraceEvent(TraceEventType.Verbose, 0, "GetScreenIdToLockChannelViewTo called");
            // Called by the nested switch function when a press anchors the view, so the screen is
            // whatever the controller reports at that moment.
            return applicationViewController.GetScreenIdToAnchorChannelViewTo();
        }


        #region assigner handlers
        /// <summary>
        /// The output validity of the restrict channel view control has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestrictChannelViewCtrl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Any validity other than Valid counts as invalid. CheckOptions runs first so the
            // function's validity already matches the new flag before RefreshHardware is called.
            isOutputValid = (e.OutputValid == OutputValidity.Valid);
            CheckOptions();
            RefreshHardware();
        }

        /// <summary>
        /// Update the restrict channel view control with a value defining whether restricted to single channel view or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestrictChannelViewCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // While output is invalid, LED changes are dropped and isAnchorLedOn keeps its last
            // value; PrepareChanged does not recompute it when validity returns.
            if (!isOutputValid)
            {
                return;
            }

            ViewStructureSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("RestrictChannelViewCtrl_DisplayChanged called with {0}", e));

            // Only LED values carry the state this handler needs; any other value type is traced
            // as an error and leaves both flags and the validity unchanged.
            var switchValueEventArgs = e as LedValueEventArgs;
            if (switchValueEventArgs == null)
            {
                ViewStructureSource.TraceEvent(TraceEventType.Error, 0,
                                    "RestrictChannelViewCtrl_DisplayChanged invalid ValueEventArgs supplied");
                return;
            }

            // Any LED status other than Off counts as lit.
            isAnchorLedOn = (switchValueEventArgs.LedStatus != LedStatus.Off);

            // Lit: refresh so the gated value can go out. Unlit: set the function's value back to
            // notAnchoredValue, with user input as the origin.
            if (isAnchorLedOn)
            {
                RefreshHardware();
            }
            else
            {
                SetValue(notAnchoredValue, false, FunctionNewValueOrigin.UserInput);
            }

            ViewStructureSource.TraceEvent(TraceEventType.Verbose, 0,
                string.Format("RestrictChannelViewCtrl_DisplayChanged restricted to single channel view {0}",
                              isAnchorLedOn));

            // Validity is recomputed after every accepted LED change, whichever branch ran.
            CheckOptions();
        }

        /// <summary>
        /// Set validity of function depending upon state of select and Automatic Channel Selection state
        /// </summary>
        private void CheckOptions()
        {
            // The switch function is enabled only when output is valid and the LED is lit; in
            // every other case it is disabled.
            if (isOutputValid && isAnchorLedOn)
                ((DisableableAssignerFunction)GenericAssignerFunction).SetValidity(true);
            else
                ((DisableableAssignerFunction)GenericAssignerFunction).SetValidity(false);
        }
        #endregion

        /// <summary>
        /// Wrapper class for the generic function assigner function
        /// </summary>
        private sealed class AnchorChannelViewSwitchAssignerFunction : GenericAssignerFunction
        {
            #region constructors
            /// <summary>
            /// Our constructor
            /// </summary>
            /// <param name="name"></param>
            /// <param name="type"></param>
            /// <param name="index"></param>
            /// <param name="subIndex"></param>
            /// <param name="shortNames"></param>
            /// <param name="owner"></param>
            public AnchorChannelViewSwitchAssignerFunction(string name, AssignerRegularity type, int index, int subIndex, string[] shortNames, ApplicationViewAnchorChannelViewAssignerFunction owner)
                : base(name, type, index, subIndex, DisplayAs.DiscreteRange, shortNames, owner, DisplayUnits.Units)
            {
                ViewStructureSource.TraceEvent(TraceEventType.Verbose, 0, "Creating AnchorChannelViewSwitchAssignerFunction");

                this.owner = owner;
            }
            #endregion

            #region fields
            /// <summary>
            /// Back reference used to ask the outer function for the screen to anchor to.
            /// </summary>
            private readonly ApplicationViewAnchorChannelViewAssignerFunction owner;
            private static readonly SeverityTraceSource ViewStructureSource = new SeverityTraceSource("AnchorChannelViewSwitchAssignerFunction");
            #endregion

            /// <summary>
            /// Assigner function input has changed, process the new input
            /// </summary>
            /// <param name="currentDisplayValue"></param>
            /// <param name="currentUngroupedValue"></param>
            /// <param name="linkedRawInputVal"></param>
            /// <param name="ignoreAction"></param>
            /// <returns></returns>
            public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
            {
                ViewStructureSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("AnchorChannelViewSwitchAssignerFunction.AssignerAction called with {0}", linkedRawInputVal));

                // Defaults to ignoring the input; only a switch-on press clears it.
                ignoreAction = true;
                ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs displayArgs = (ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs)currentDisplayValue;

                bool anchored = false;
                ScreenID lockScreenId = ScreenID.ScreenNone;

                // Switch-off events and non-switch values fall through, returning the current
                // display value unchanged with ignoreAction true.
                if (linkedRawInputVal is SwitchValueEventArgs && ((SwitchValueEventArgs)linkedRawInputVal).SwitchValue == SwitchEventType.SwitchOn)
                {
                    // A press toggles the anchor. From not anchored, it anchors to the
                    // controller's screen; from anchored, anchored stays false and the screen
                    // ScreenNone. Example: starting at (false, ScreenNone), a press gives (true,
                    // controller's screen), and a second press gives (false, ScreenNone).
                    if (!displayArgs.IsAnchored)
                    {
                        lockScreenId = owner.GetScreenIdToLockChannelViewTo();
                        anchored = true;
                    }
                    ignoreAction = false;
                    displayArgs = new ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs(anchored, lockScreenId);
                }

                ViewStructureSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("AnchorChannelViewSwitchAssignerFunction.AssignerAction returning ignore {0}, lockedScreen {1}, anchor {2}", ignoreAction, lockScreenId, anchored));

                return displayArgs;
            }

            /// <summary>
            /// Convert an incoming value into one which should be sent to the hardware
            /// </summary>
            /// <param name="currentDisplayVal"></param>
            /// <param name="currentUngroupedVal"></param>
            /// <param name="currentVal"></param>
            /// <returns></returns>
            public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
            {
                // The LED is lit exactly when the display value is anchored, so it mirrors the
                // toggle state.
                if (!((ApplicationViewControllerArgs.ApplicationViewAnchorChannelViewValueEventArgs)currentDisplayVal).IsAnchored)
                    return LedValueEventArgs.Off;

                return LedValueEventArgs.On;
            }
        }
    }
}
