/*
 * Builds displays by following another function through invisible helper controls. A
 * PathForwardingDisplayFunction assigns its name helper to the forwarding function on a
 * thread-pool thread. Each path (regularity and regular) that helper reports rebinds the value
 * helper: it goes to the display function of that path, or to "No Function" on Void when the path
 * is None or fails RegularityValid. The value helper's prepare and display changes are then
 * relayed to this function's own displays. Subclasses only narrow RegularityValid or fix the
 * display function name, while the fader-select, route LED and colour functions stand on their
 * own.
 */
using System;
using System.Diagnostics;
using System.Threading;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// This class generates user facing displays based on a single path.
    /// </summary>
    public class PathForwardingDisplayFunction : DisableableAssignerFunction
    {
        #region Private Variables

        /// <summary>
        /// Name of the function the value helper is bound to once a valid path is known; the meter
        /// subclasses pass "Meter".
        /// </summary>
        private String m_displayFunctionName;
        /// <summary>
        /// Name of the function the name helper follows on CoreIndex; each display change it raises
        /// carries the path to show.
        /// </summary>
        private String m_forwardingFunctionName;
        /// <summary>
        /// Only its DisplayChanged is handled; the values it carries decide which path the value
        /// helper is bound to.
        /// </summary>
        private readonly AutoEventAssignerControl m_nameCtrl;
        /// <summary>
        /// Its prepare and display events are the only source of what this function sends to its
        /// displays.
        /// </summary>
        private readonly AutoEventAssignerControl m_valueCtrl;
        /// <summary>
        /// Static, so one trace source is shared by every instance; here it logs only exceptions
        /// from the background name assignment.
        /// </summary>
        private static readonly SeverityTraceSource s_SeverityTraceSource = new SeverityTraceSource("PathForwardingDisplayFunction");

        #endregion

        #region Ctors

        /// <summary>
        /// Passes a null default value and no input or output validity to the base, because values
        /// come from the helpers rather than from control input.
        /// </summary>
        public PathForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName, DisplayAs displayAs)
            : base(name, regularity, regular, index, displayAs, null, InputValidity.None, OutputValidity.None)
        {
            m_displayFunctionName = functionName;
            m_forwardingFunctionName = forwardingFunctionName;

            // Create an invisible control to assign to the name
            m_nameCtrl = new AutoEventAssignerControl(name + "_HelperCtrl", AssignerRegularity.AutoEvent, 0, 0);
            // Both helpers use AutoEvent regularity with regular and index 0; their handlers are
            // attached before the name assignment is queued, so events raised by that assignment
            // reach them.
            m_nameCtrl.DisplayChanged += OnNameChanged;

            // Create an invisible control to assign to the value
            m_valueCtrl = new AutoEventAssignerControl(name + "_Meter_HelperCtrl", AssignerRegularity.AutoEvent, 0, 0);
            m_valueCtrl.PrepareChanged += OnValuePrepareChanged;
            m_valueCtrl.DisplayChanged += OnValueChanged;

            // Trigger the assignment of the name (can't do it here)
            ThreadPool.QueueUserWorkItem(ConnectNameControl);
        }
 
        #endregion

        #region Protected Functions

        /// <summary>
        /// Runs on a thread-pool thread; an exception escaping there would end the process, so
        /// everything is caught and traced instead.
        /// </summary>
        private void ConnectNameControl(object param)
        {
            try
            {
                // Labels the pool thread for debugging while it assigns; the finally block clears
                // the label so the reused pool thread does not keep it.
                ThreadManager.AddAndSetDebugName("FunctionConnect");
                // Assign the control
                AssignerLib.Assigner.TheAssigner.AssignByName(m_nameCtrl, m_forwardingFunctionName, AssignerRegularity.CoreIndex);
            }
            catch(Exception ex)
            {
                // A failed assignment is only traced, leaving the name helper unbound and the
                // value helper never assigned.
                s_SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, "PathForwardingDisplayFunction: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Chooses the value helper's binding from the path the name helper reports. For example,
        /// with the meter subclass a report of regularity X and regular 5 checks HasMeter(X, true);
        /// if true the value helper is assigned "Meter" on X, 5 at SourcePath, otherwise it is
        /// rebound to "No Function".
        /// </summary>
        private void OnNameChanged(object sender, ValueEventArgs e)
        {
            var data = e as RegularityRegularValueEventArgs;

            // A None regularity means the followed function has no path, so the value helper is
            // moved off whatever path it showed before.
            if (data.Regularity != AssignerRegularity.None)
            {
                // Lets a subclass refuse paths that lack the kind of function it displays, because
                // the followed function may report paths of several regularities.
                if (RegularityValid(data.Regularity))
                {
                    // Index 0 and SourcePath locate the display function on the reported path
                    // itself.
                    AssignerLib.Assigner.TheAssigner.AssignByName(m_valueCtrl, m_displayFunctionName, data.Regularity, data.Regular, 0, AssignerFunctionLocation.SourcePath);
                }
                else
                {
                    // Same binding as the None case, so an unsuitable path shows nothing rather
                    // than a stale value.
                    AssignerLib.Assigner.TheAssigner.AssignByName(m_valueCtrl, "No Function", AssignerRegularity.Void, 0, 0, AssignerFunctionLocation.None);
                }
            }
            else
            {
                AssignerLib.Assigner.TheAssigner.AssignByName(m_valueCtrl, "No Function", AssignerRegularity.Void, 0, 0, AssignerFunctionLocation.None);
            }
        }

        /// <summary>
        /// Values pass through unchanged; this function adds no conversion of its own.
        /// </summary>
        private void OnValueChanged(object sender, ValueEventArgs e)
        {
            SendToDisplays(e);
        }

        /// <summary>
        /// Keeps a clone of the helper's prepare data as this function's own, then asks every
        /// attached control to invalidate its data, so displays re-prepare with the newly bound
        /// function's ranges.
        /// </summary>
        private void OnValuePrepareChanged(object sender, PrepareEventArgs e)
        {
            PrepareData = e.Clone() as PrepareEventArgs;
            PrepareAllControls(PrepareDisplayAction.InvalidateData);
        }

        /// <summary>
        /// Control input is ignored; this function only drives displays.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }

        /// <summary>
        /// Checks the given regularity matches the required regularity for this control e.g. A meter display function for a meter function.
        /// This is to handle the fact the invisible control could be bound to multiple regularities.
        /// </summary>
        /// <param name="regularity"></param>
        /// <returns></returns>
        protected virtual bool RegularityValid(AssignerRegularity regularity)
        {
            // The base accepts every regularity; None never reaches this check because
            // OnNameChanged tests for it first.
            return true;
        }

        #endregion
    }

    /// <summary>
    /// This class generates user facing displays based on a single path.
    /// </summary>
    public class MeterPathForwardingDisplayFunction : PathForwardingDisplayFunction
    {
        #region Ctors

        /// <summary>
        /// Fixes the display function to "Meter" and shows it as a percentage; only the forwarding
        /// function name varies.
        /// </summary>
        public MeterPathForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName)
            : base(name, regularity, regular, index, forwardingFunctionName,"Meter",DisplayAs.Percentage)
        {
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// The value helper is bound to "Meter" only for regularities that HasMeter accepts with
        /// its second argument true.
        /// </summary>
        protected override bool RegularityValid(AssignerRegularity regularity)
        {
            return PathRegularityConfig.HasMeter(regularity, true);
        }

        #endregion
    }

    /// <summary>
    /// This class generates user facing displays based on a single path.
    /// </summary>
    public class AutomixPathForwardingDisplayFunction : PathForwardingDisplayFunction
    {
        #region Ctors

        /// <param name="name"></param>
        /// <param name="regularity"></param>
        /// <param name="regular"></param>
        /// <param name="index"></param>
        /// <param name="forwardingFunctionName"> This is the name being forwarded to function </param>
        public AutomixPathForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName, DisplayAs displayAs)
            : base(name, regularity, regular, index, forwardingFunctionName, functionName, displayAs)
        {
        }

        /// <summary>As above, displayed as the forwarded function is (026's summary meters).</summary>
        public AutomixPathForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName)
            : this(name, regularity, regular, index, forwardingFunctionName, functionName, DisplayAs.DisplayAsUnknown)
        {
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Only regularities that PathRegularityConfig reports as having automix get their display
        /// function shown.
        /// </summary>
        protected override bool RegularityValid(AssignerRegularity regularity)
        {
            return PathRegularityConfig.HasAutoMix(regularity);
        }

        #endregion
    }

    /// <summary>
    /// This class generates user facing displays based on a single path.
    /// </summary>
    public class FaderPathForwardingDisplayFunction : PathForwardingDisplayFunction
    {
        #region Ctors

        public FaderPathForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName, DisplayAs displayAs)
            : base(name, regularity, regular, index, forwardingFunctionName, functionName, displayAs)
        {
        }

        /// <summary>As above, displayed as the forwarded function is (026's summary meters).</summary>
        public FaderPathForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName)
            : this(name, regularity, regular, index, forwardingFunctionName, functionName, DisplayAs.DisplayAsUnknown)
        {
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Only regularities that have a fader get their display function shown.
        /// </summary>
        protected override bool RegularityValid(AssignerRegularity regularity)
        {
            return PathRegularityConfig.HasFader(regularity);
        }

        #endregion
    }

    /// <summary>
    /// This class generates user facing displays based on a single path.
    /// </summary>
    public class DynamicsForwardingDisplayFunction : PathForwardingDisplayFunction
    {
        #region Ctors

        public DynamicsForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName, DisplayAs displayAs)
            : base(name, regularity, regular, index, forwardingFunctionName, functionName, displayAs)
        {
        }

        /// <summary>As above, displayed as the forwarded function is (026's summary meters).</summary>
        public DynamicsForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName)
            : this(name, regularity, regular, index, forwardingFunctionName, functionName, DisplayAs.DisplayAsUnknown)
        {
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Only regularities that have dynamics get their display function shown.
        /// </summary>
        protected override bool RegularityValid(AssignerRegularity regularity)
        {
            return PathRegularityConfig.HasDynamics(regularity);
        }

        #endregion
    }

    /// <summary>
    /// This is used in the Matrix views to control the displays when a parameter has been set as a "set look".
    /// </summary>
    public class PathLiveForwardingDisplayFunction : PathForwardingDisplayFunction
    {
        #region Ctors

        public PathLiveForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName, DisplayAs displayAs)
            : base(name, regularity, regular, index, forwardingFunctionName, functionName, displayAs)
        {
        }

        /// <summary>As above, displayed as the forwarded function is (026's summary meters).</summary>
        public PathLiveForwardingDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName, String functionName)
            : this(name, regularity, regular, index, forwardingFunctionName, functionName, DisplayAs.DisplayAsUnknown)
        {
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Only regularities with a path live indicator get their display function shown.
        /// </summary>
        protected override bool RegularityValid(AssignerRegularity regularity)
        {
            return PathRegularityConfig.HasPathLiveIndicator(regularity);
        }

        #endregion
    }

    /// <summary>
    /// This class generates user facing displays based on a single source path.
    /// </summary>
    public class MasterMeterDisplayFunction : MeterPathForwardingDisplayFunction
    {
        #region Ctors

        /// <summary>
        /// Adds nothing to the meter behaviour; the forwarding function name alone decides which
        /// path's meter is shown.
        /// </summary>
        public MasterMeterDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName)
            : base(name, regularity, regular, index, forwardingFunctionName)
        {
        }

        #endregion
    }

    /// <summary>
    /// This class generates user facing displays based on a single focus/destination path.
    /// </summary>
    public class FocusMeterDisplayFunction : MeterPathForwardingDisplayFunction
    {
        #region Ctors

        /// <summary>
        /// Identical in behaviour to MasterMeterDisplayFunction; only the forwarding function name
        /// given by the caller differs.
        /// </summary>
        public FocusMeterDisplayFunction(String name, AssignerRegularity regularity, int regular, int index, String forwardingFunctionName)
            : base(name, regularity, regular, index, forwardingFunctionName)
        {
        }

        #endregion
    }

    /// <summary>
    /// This class selects the path assigned to the master fader
    /// </summary>
    public class SelectMasterFaderPathFunction : AssignerFunction
    {
        #region Private Attributes

        /// <summary>
        /// Path last reported by the master fader helper; Input reads it to decide what to select.
        /// </summary>
        private int m_Regular = 0;
        private AssignerRegularity m_Regularity = 0;

        #endregion
        #region Ctors

        /// <summary>
        /// Unlike the forwarding displays, the helper is assigned synchronously in the constructor,
        /// to "MasterFaderPath" on CoreIndex.
        /// </summary>
        public SelectMasterFaderPathFunction(String name, AssignerRegularity regularity, int regular, int index = 0)
            : base(name, regularity, regular, index, DisplayAs.IntValue, null, InputValidity.None, OutputValidity.None)
        {
            // Create invisible helper control to track the path on the master fader
            AssignerLib.EventAssignerControl helper = new EventAssignerControl("SelectMasterFaderPathFn.Helper", regularity, regular, index);
            helper.DisplayChanged += OnFaderPathChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(helper, "MasterFaderPath", AssignerRegularity.CoreIndex);        
        }        
        #endregion

        #region Private Functions
        /// <summary>
        /// Events of any other argument type are ignored, so the previously stored path stays in
        /// place.
        /// </summary>
        private void OnFaderPathChanged(object sender, ValueEventArgs e)
        {
            RegularityRegularValueEventArgs data = e as RegularityRegularValueEventArgs;
            if (data == null)
                return;

            m_Regular = data.Regular;
            m_Regularity = data.Regularity;
        }

        /// <summary>
        /// Acts only on a switch press. For example, if the helper last reported regularity X and
        /// regular 3, SwitchOn looks up X, 3 in the master selected path block and selects it;
        /// switch-off, other argument types and a None regularity do nothing.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchArgs = e as SwitchValueEventArgs;
            if (switchArgs == null || switchArgs.SwitchValue != SwitchEventType.SwitchOn)
                return;

            if (m_Regularity == AssignerRegularity.None)
                return;

            // The block's select function for the stored path does the actual selection; this
            // function only forwards the press to it.
            MasterSelectedPathBlock block = MasterSelectedPathBlock.GetBlock();
            PathSelectFunction selectedfunc = block.GetIsSelectedFunction(m_Regularity, m_Regular);            
            selectedfunc.InputSelect(true);
        }
        #endregion
        
    }

    /// <summary>
    /// This class selects the path assigned to the focus fader
    /// </summary>
    public class SelectFocusFaderPathFunction : AssignerFunction
    {
        #region Private Variables

        /// <summary>
        /// Path last reported by the focus fader helper; it is read and used exactly as in the
        /// master fader variant.
        /// </summary>
        private int m_Regular = 0;
        private AssignerRegularity m_Regularity = 0;

        #endregion

        #region Ctors

        /// <summary>
        /// Same as the master fader variant except that the helper follows "FocusFaderPath".
        /// </summary>
        public SelectFocusFaderPathFunction(String name, AssignerRegularity regularity, int regular, int index = 0)
            : base(name, regularity, regular, index, DisplayAs.IntValue, null, InputValidity.None, OutputValidity.None)
        {
            // Create invisible helper control to track the path on the focus fader
            AssignerLib.EventAssignerControl helper = new EventAssignerControl("SelectFocusFaderPathFn.Helper", regularity, regular, index);
            helper.DisplayChanged += OnFaderPathChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(helper, "FocusFaderPath", AssignerRegularity.CoreIndex);
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Only regularity and regular events update the stored path; anything else leaves it
        /// unchanged.
        /// </summary>
        private void OnFaderPathChanged(object sender, ValueEventArgs e)
        {
            RegularityRegularValueEventArgs data = e as RegularityRegularValueEventArgs;
            if (data == null)
                return;

            m_Regular = data.Regular;
            m_Regularity = data.Regularity;
        }

        /// <summary>
        /// A SwitchOn press selects the stored focus path through the master selected path block;
        /// without a known regularity nothing happens.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchArgs = e as SwitchValueEventArgs;
            if (switchArgs == null || switchArgs.SwitchValue != SwitchEventType.SwitchOn)
                return;

            if (m_Regularity == AssignerRegularity.None)
                return;

            MasterSelectedPathBlock block = MasterSelectedPathBlock.GetBlock();
            PathSelectFunction selectedfunc = block.GetIsSelectedFunction(m_Regularity, m_Regular);
            selectedfunc.InputSelect(true);
        }
        #endregion

    }

    /// <summary>
    /// This class provides an LED route activity indicator
    /// </summary>
    public class RouteOnFunction : AssignerFunction
    {
        #region Ctors

        /// <summary>
        /// Starts with the LED off. The helper follows the function named after the route on this
        /// function's own path; for example, route "Aux" follows "Aux Route Names" at SourcePath.
        /// </summary>
        public RouteOnFunction(String name, AssignerRegularity regularity, int regular, int index, String route, LedColourType baseColour = LedColourType.None)
            : base(name, regularity, regular, index, DisplayAs.IntValue, LedValueEventArgs.Off, InputValidity.Real,OutputValidity.None,DisplayUnits.None,baseColour)
        {
            m_nameCtrl = new AutoEventAssignerControl(name + "_HelperCtrl", AssignerRegularity.AutoEvent, 0, 0);
            m_nameCtrl.DisplayChanged += OnRouteNamesChanged;

            AssignerLib.Assigner.TheAssigner.AssignByName(m_nameCtrl, route + " Route Names", regularity, regular, index, AssignerFunctionLocation.SourcePath);
        }
        #endregion

        #region Private Functions

        private AutoEventAssignerControl m_nameCtrl;
        private void OnRouteNamesChanged(object sender, ValueEventArgs e)
        {
            // Every route names change is reduced to an on or off LED before reaching the
            // displays.
            ValueEventArgs data = ToActivityLed(e as ValueEventArgs);

            this.SendToDisplays(data);
        }

        /// <summary>
        /// A string list with at least one entry, or a non-empty text value, turns the LED on; an
        /// empty or null list, empty text, a null argument or any other type gives Off.
        /// </summary>
        private static LedValueEventArgs ToActivityLed(ValueEventArgs e)
        {
            var data = e as StringListValueEventArgs;
            if (data != null)
            {
                var t = data.StringListValue;

                return (t != null && t.Count > 0) ? LedValueEventArgs.On : LedValueEventArgs.Off;
            }
            var data2 = e as TextValueEventArgs;
            if (data2 != null)
            {
                return !String.IsNullOrEmpty(data2.TxtValue)  ? LedValueEventArgs.On : LedValueEventArgs.Off;
            }

            return LedValueEventArgs.Off;
        }

        /// <summary>
        /// The LED only reflects route activity, so presses on it change nothing.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            // Do nothing
        }
        #endregion
    }

    public class ColourFunction : AssignerFunction
    {
        #region Ctors

        /// <summary>
        /// The colour goes to the base as its LED colour, with a real default of 0.0 shown as a
        /// colour.
        /// </summary>
        public ColourFunction(String name, AssignerRegularity regularity, int regular, int index, LedColourType colour)
            : base(name, regularity, regular, index, DisplayAs.Colour, new RealValueEventArgs(0.0), InputValidity.Real, OutputValidity.Real, DisplayUnits.None, colour)
        {
        }

        #endregion

        #region Private Functions

        protected override void Input(ValueEventArgs e)
        {
            // Do Nothing;
        }

        /// <summary>
        /// Creates real prepare data when none exists yet, then sets travel and scaled ranges to 0
        /// to 0.1 before the base collates, so the base works with this fixed range.
        /// </summary>
        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
                PrepareData = new RealPrepareEventArgs();

            RealPrepareEventArgs theData = PrepareData as RealPrepareEventArgs;

            theData.TravelMin = theData.ScaledMin = 0;
            theData.TravelMax = theData.ScaledMax = 0.1;

            base.CollatePrepareData();

            // Touch state is reset after the base collation, on the same prepare data.
            ResetTouch(PrepareData);
        }

        #endregion
    }
}
