using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    ///     This is a switch that has WOW as its only display object,
    ///     when WOW becomes active it will change it's base colour to another colour as prescribed in the SetColours.aj file
    ///     (search for "BaseColourChangeSwitch" to find the doco that defines this stuff)
    /// </summary>
    public class BaseColourChangeSwitch
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("BaseColourChangeSwitch");
        private static readonly string[] InitialLegends = {"----"};
        private readonly BaseColourChangeSwitchControl adapterControl;
        private readonly BaseColourChangeSwitchFunction adapterFunction;
        private readonly List<AltColourTriggerControl> altColourTriggerControlList;
        private readonly bool m_DontPassLegendsThrough;
        private LedColourType? generatedBaseColour;

        /// <summary>
        ///     Constructor that accepts the function regularity index etc as numbers, rather than
        ///     types
        /// </summary>
        /// <param name="originalFunctionName">Name of the original function</param>
        /// <param name="originalFunctionRegularity">Regularity of the orginal function</param>
        /// <param name="originalFunctionRegular">Regular number of the original function</param>
        /// <param name="originalFunctionIndex">Index of the original function</param>
        /// <param name="recolouredSwitchFunctionName">Name of the "recoloured" CCE function</param>
        /// <param name="newBaseColour">Colour to set the recoloured switch function</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">Optional array of old legends</param>
        /// <param name="originalFunctionLocation">Where the function is - Cue or Cap</param>
        public BaseColourChangeSwitch(string originalFunctionName,
                                      AssignerRegularity originalFunctionRegularity,
                                      int originalFunctionRegular, int originalFunctionIndex,
                                      string recolouredSwitchFunctionName,
                                      LedColourType newBaseColour,
                                      string[] baseColourChangeSwitchFunctionLegends = null,
                                      AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Cue)
            :
                this(
                new NetworkFunctionId(
                    originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex, originalFunctionLocation),
                recolouredSwitchFunctionName, newBaseColour, baseColourChangeSwitchFunctionLegends) {}

        /// <summary>
        ///     Constructor that accepts a NetworkFunctionId rather as a parameter
        /// </summary>
        /// <param name="originalFunctionId">Id of an existing function for the adaptor to adapt</param>
        /// <param name="recolouredSwitchFunctionName">Name of the "recoloured" CCE function</param>
        /// <param name="newBaseColour">Colour to set the recoloured switch function</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">Optional array of old legends</param>
        /// <param name="originalFunctionLocation">Where the function is - Cue or Cap</param>
        /// <summary>
        /// As above, with the original function's regular and index as a position (xPos, yPos) and its location,
        /// as the main screen's function panel groups (026) name them.
        /// </summary>
        public BaseColourChangeSwitch(string originalFunctionName,
                                      AssignerRegularity originalFunctionRegularity,
                                      int xPos, int yPos,
                                      string recolouredSwitchFunctionName,
                                      LedColourType newBaseColour,
                                      AssignerFunctionLocation location)
            : this(originalFunctionName, originalFunctionRegularity, xPos, yPos, recolouredSwitchFunctionName, newBaseColour, null, location) {}

        public BaseColourChangeSwitch(FunctionId originalFunctionId,
                                      string recolouredSwitchFunctionName,
                                      LedColourType newBaseColour,
                                      string[] baseColourChangeSwitchFunctionLegends = null,
                                      AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Cue)
            :
                this(
                new NetworkFunctionId(originalFunctionId, originalFunctionLocation),
                recolouredSwitchFunctionName, newBaseColour, baseColourChangeSwitchFunctionLegends) {}

        /// <summary>
        ///     The main constructor for the class - this automatically sets the base colour
        ///     - it doesn't require a derived/adapted class
        /// </summary>
        /// <param name="originalFunctionId">Id of an existing function for the adaptor to adapt</param>
        /// <param name="recolouredSwitchFunctionName">Name of the "recoloured" CCE function</param>
        /// <param name="newBaseColour">Colour to set the recoloured switch function</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">Optional array of old legends</param>
        public BaseColourChangeSwitch(NetworkFunctionId originalFunctionId,
                                      string recolouredSwitchFunctionName,
                                      LedColourType newBaseColour,
                                      string[] baseColourChangeSwitchFunctionLegends = null)
            : this(originalFunctionId, recolouredSwitchFunctionName, null, newBaseColour, baseColourChangeSwitchFunctionLegends) {}

        /// <summary>
        ///     Constructor that doesn't set the base colour and accepts the function regularity index etc as numbers, rather than
        ///     types
        /// </summary>
        /// <param name="originalFunctionName">Name of the original function</param>
        /// <param name="originalFunctionRegularity">Regularity of the orginal function</param>
        /// <param name="originalFunctionRegular">Regular number of the original function</param>
        /// <param name="originalFunctionIndex">Index of the original function</param>
        /// <param name="recolouredSwitchFunctionName">Name of the "recoloured" CCE function</param>
        /// <param name="altColourTriggerFunctions">Functions that can trigger colours to be applied</param>
        /// <param name="defaultNewBaseColour">Optional colour to set the recoloured switch function - if null, they retain their original colour</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">Optional array of old legends</param>
        /// <param name="originalFunctionLocation">Where the function is - Cue or Cap</param>
        /// <param name="recolouredSwitchFunctionRegularity">Regularity of the hybrid function, if not the same as for the original function</param>
        /// <param name="recolouredSwitchFunctionRegular">Regular of the hybrid function, if not the same as for the original function</param>
        /// <param name="recolouredSwitchFunctionIndex">Index of the hybrid function, if not the same as for the original function</param>
        public BaseColourChangeSwitch(string originalFunctionName,
                                      AssignerRegularity originalFunctionRegularity,
                                      int originalFunctionRegular, int originalFunctionIndex,
                                      string recolouredSwitchFunctionName,
                                      LedFunctionAndColour[] altColourTriggerFunctions,
                                      LedColourType? defaultNewBaseColour = null,
                                      string[] baseColourChangeSwitchFunctionLegends = null,
                                      AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Cue,
                                      AssignerRegularity? recolouredSwitchFunctionRegularity = null,
                                      int? recolouredSwitchFunctionRegular = null,
                                      int? recolouredSwitchFunctionIndex = null)
            :
                this(new NetworkFunctionId(
                    originalFunctionName, originalFunctionRegularity, originalFunctionRegular,
                    originalFunctionIndex, originalFunctionLocation),
                recolouredSwitchFunctionName, altColourTriggerFunctions, defaultNewBaseColour,
                baseColourChangeSwitchFunctionLegends, recolouredSwitchFunctionRegularity,
                recolouredSwitchFunctionRegular, recolouredSwitchFunctionIndex) {}

        /// <summary>
        ///     Constructor that doesn't set the base colour and accepts a NetworkFunctionId rather as a parameter
        /// </summary>
        /// <param name="originalFunctionId">Id of an existing function for the adaptor to adapt</param>
        /// <param name="recolouredSwitchFunctionName">Name of the "recoloured" CCE function</param>
        /// <param name="altColourTriggerFunctions">Functions that can trigger colours to be applied</param>
        /// <param name="defaultNewBaseColour">Optional colour to set the recoloured switch function - if null, they retain their original colour</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">Optional array of old legends</param>
        /// <param name="originalFunctionLocation">Where the function is - Cue or Cap</param>
        /// <param name="recolouredSwitchFunctionRegularity">Regularity of the hybrid function, if not the same as for the original function</param>
        /// <param name="recolouredSwitchFunctionRegular">Regular of the hybrid function, if not the same as for the original function</param>
        /// <param name="recolouredSwitchFunctionIndex">Index of the hybrid function, if not the same as for the original function</param>
        public BaseColourChangeSwitch(FunctionId originalFunctionId,
                                      string recolouredSwitchFunctionName,
                                      LedFunctionAndColour[] altColourTriggerFunctions,
                                      LedColourType? defaultNewBaseColour = null,
                                      string[] baseColourChangeSwitchFunctionLegends = null,
                                      AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Cue,
                                      AssignerRegularity? recolouredSwitchFunctionRegularity = null,
                                      int? recolouredSwitchFunctionRegular = null,
                                      int? recolouredSwitchFunctionIndex = null)
            :
                this(new NetworkFunctionId(originalFunctionId, originalFunctionLocation),
                recolouredSwitchFunctionName, altColourTriggerFunctions, defaultNewBaseColour,
                baseColourChangeSwitchFunctionLegends, recolouredSwitchFunctionRegularity,
                recolouredSwitchFunctionRegular, recolouredSwitchFunctionIndex) {}

        /// <summary>
        ///     Constructor that doesn't set the base colour and accepts a NetworkFunctionId rather as a parameter
        /// </summary>
        /// <param name="originalFunctionId">Id of an existing function for the adaptor to adapt</param>
        /// <param name="recolouredSwitchFunctionName">Name of the "recoloured" CCE function</param>
        /// <param name="altColourTriggerFunctions">Functions that can trigger colours to be applied</param>
        /// <param name="defaultNewBaseColour">Optional colour to set the recoloured switch function - if null, they retain their original colour</param>
        /// <param name="baseColourChangeSwitchFunctionLegends">Optional array of old legends</param>
        /// <param name="recolouredSwitchFunctionRegularity">Regularity of the hybrid function, if not the same as for the original function</param>
        /// <param name="recolouredSwitchFunctionRegular">Regular of the hybrid function, if not the same as for the original function</param>
        /// <param name="recolouredSwitchFunctionIndex">Index of the hybrid function, if not the same as for the original function</param>
        public BaseColourChangeSwitch(NetworkFunctionId originalFunctionId,
                                      string recolouredSwitchFunctionName,
                                      LedFunctionAndColour[] altColourTriggerFunctions,
                                      LedColourType? defaultNewBaseColour = null,
                                      string[] baseColourChangeSwitchFunctionLegends = null,
                                      AssignerRegularity? recolouredSwitchFunctionRegularity = null,
                                      int? recolouredSwitchFunctionRegular = null,
                                      int? recolouredSwitchFunctionIndex = null)
        {
            var assigner = Assigner.TheAssigner;

            // A null legends array both selects the placeholder legends and turns on
            // PassLegendsThrough, so the underlying function's legends are shown only when no
            // legends were given.
            m_DontPassLegendsThrough = baseColourChangeSwitchFunctionLegends == null;

            // The placeholder is a shared static array, so it is passed to AddLegends rather than
            // edited in place.
            string[] legends = baseColourChangeSwitchFunctionLegends ?? InitialLegends;

            // If null, the base colour follows that of the original function
            generatedBaseColour = defaultNewBaseColour;

            // Build this ID up from the original function ID if appropriate
            AssignerRegularity recoloredSwitchRegularity = recolouredSwitchFunctionRegularity ?? originalFunctionId.Regularity;
            // Each part of the recoloured function's ID falls back to the original function's part
            // on its own, so a caller may override just the regular or just the index.
            int recoloredSwitchRegular = recolouredSwitchFunctionRegular ?? originalFunctionId.Regular;
            int recoloredSwitchIndex = recolouredSwitchFunctionIndex ?? originalFunctionId.Index;


            // Create the control for the original function being adapted
            var adapterControlName = recolouredSwitchFunctionName + "BaseColourChangeSwitchControl";
            // The control passes "this" before the function field is set, so nothing that runs
            // during this construction may reach adapterFunction through the adaptor.
            adapterControl = new BaseColourChangeSwitchControl(
                adapterControlName, recoloredSwitchRegularity, recoloredSwitchRegular, recoloredSwitchIndex, this);

            // Create the function with the CCE as a display

            adapterFunction = new BaseColourChangeSwitchFunction(
                recolouredSwitchFunctionName, recoloredSwitchRegularity, recoloredSwitchRegular, recoloredSwitchIndex,
                this, legends, generatedBaseColour.GetValueOrDefault());


            // Assign the control to the pre-existing function
            assigner.AssignById(adapterControl, originalFunctionId, originalFunctionId.Location);

            // Split the colour triggers into FunctionID + Override Colour
            if (altColourTriggerFunctions != null)
            {
                // When no trigger functions are given the list stays null, and UpdateBaseColour
                // checks for that before looping.
                altColourTriggerControlList = new List<AltColourTriggerControl>(altColourTriggerFunctions.Length);
                foreach (var triggerFunction in altColourTriggerFunctions)
                {
                    var functionId = triggerFunction.FunctionId;
                    // The name holds the trigger function's name, this adaptor's function ID and
                    // the target LED status, so two adaptors can watch the same trigger function
                    // under different control names.
                    var colourTriggerName = functionId.Name + ".TriggerControl(" + adapterFunction.Id + ")." +
                                            triggerFunction.TargetLedStatus;

                    // Each trigger control assigns itself to its trigger function inside its own
                    // constructor, so adding it to the list is all the wiring needed here.
                    altColourTriggerControlList.Add(new AltColourTriggerControl(
                        colourTriggerName, functionId.Regularity, functionId.Regular, functionId.Index,
                        this, functionId, triggerFunction.ColourToApply, triggerFunction.TargetLedStatus));
                }
            }
        }

        /// <summary>
        ///     Whether to include the legends of the underlying function in display
        /// </summary>
        public bool PassLegendsThrough
        {
            // This returns the field that is true when no legends were supplied, so a true value
            // means the caller gave no legends.
            get { return m_DontPassLegendsThrough; }
        }

        /// <summary>
        ///     The function that you use to replace the current one in your panel. Provides the same display value as the old
        ///     function would, but in a different
        ///     colour, and will only display the LED if the current status is repeated to it (as normal).
        /// </summary>
        public AssignerFunction ColourChangeAssignerFunction
        {
            get { return adapterFunction; }
        }

        /// <summary>
        /// When the underlying control receives a display event this is called
        /// </summary>
        /// <param name="ledValueEventArgs"></param>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // LED values from the adapted function are forwarded unchanged; only the base colour
            // differs from the original function.
            adapterFunction.SendToDisplays(ledValueEventArgs);
        }
  
        /// <summary>
        /// Apply the base colour - the first active trigger's colour, otherwise the forced colour, otherwise that of the adapted function
        /// </summary>
        private void UpdateBaseColour()
        {
            // The forced colour, when set, replaces the adapted function's colour as the fallback;
            // triggers still take priority over both.
            var originalBaseColour = generatedBaseColour ?? adapterControl.AdaptedFunctionColour;

            if(altColourTriggerControlList != null)
            {
                // Triggers are checked in the order given and the first one holding a colour wins,
                // so earlier entries in the constructor array have priority.
                foreach (var altColourTriggerControl in altColourTriggerControlList)
                {
                    var newColourOrNull = altColourTriggerControl.ColourToApply;
                    if (newColourOrNull != null)
                    {
                        originalBaseColour = altColourTriggerControl.ColourToApply.Value;
                        break;
                    }
                }
            }

            // This is always applied, even when the colour is unchanged, so callers should only
            // invoke it after a real change.
            adapterFunction.SetBaseColour(originalBaseColour, true);
        }

        /// <summary>
        /// This control exists to detect the switching of a different function and replace the colour of the new control - so it's responsible
        /// for 'taking the colour back off' too
        /// </summary>
        protected class AltColourTriggerControl : AssignerControl
        {
            private readonly BaseColourChangeSwitch m_adaptor;
            private readonly LedColourType m_colourToApply;
            private readonly LedStatus m_ledStatusToTriggerColour;
            private bool m_isActive;

            public AltColourTriggerControl(string name, AssignerRegularity regularity, int regular, int index,
                BaseColourChangeSwitch adaptor, NetworkFunctionId triggerFunctionId, LedColourType colourToApplyWhenActive,
                LedStatus ledStatusToTriggerColour)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
                m_colourToApply = colourToApplyWhenActive;
                m_ledStatusToTriggerColour = ledStatusToTriggerColour;
                Assigner.TheAssigner.AssignById(this, triggerFunctionId, triggerFunctionId.Location);
            }

            /// <summary>
            /// Null means this trigger is not asking for a colour; it has a value only while the
            /// trigger is active and showing the target LED status.
            /// </summary>
            public LedColourType? ColourToApply { get; private set; }

            public override void Display(ValueEventArgs e)
            {
                // Display values are ignored while the trigger function's output is not valid,
                // because Prepare has already cleared the colour for that case.
                if (!m_isActive)
                {
                    // We don't track the underlying LED, only the over-riding one - if its underlying isn't active, we ignore it
                    return;
                }

                var valueEventArgs = e as LedValueEventArgs;
                if (valueEventArgs != null)
                {
                    // Any LED status other than the target one clears this trigger's colour, which
                    // hands control back to lower-priority triggers or the base colour.
                    LedColourType? overriddenBaseColour = valueEventArgs.LedStatus == m_ledStatusToTriggerColour ? m_colourToApply : (LedColourType?)null;
                    ColourChanged(overriddenBaseColour);
                }
                else
                {
                    Logger.TraceEvent(TraceEventType.Error, 0,
                                          "BaseColourChangeSwitch.AltColourTriggerControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                                          e.GetType(), typeof(LedValueEventArgs));
                }
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Only a Valid output counts as active; every other output validity is treated as
                // inactive.
                m_isActive = e.OutputValid == OutputValidity.Valid;

                // If we're not active, we want back our original colour - but if we are we don't have to wait for the display to check we have the right one
                if (!m_isActive)
                {
                    // When the trigger becomes active, the colour waits for the next Display call,
                    // which is the one that carries the LED status.
                    ColourChanged(null);
                }
            }

            private void ColourChanged(LedColourType? newColourOrNull)
            {
                // UpdateBaseColour is called only on a real change, so repeated Display or Prepare
                // events with the same result do not reapply the colour.
                if (newColourOrNull != ColourToApply)
                {
                    ColourToApply = newColourOrNull;

                    m_adaptor.UpdateBaseColour();
                }
            }
        }

        /// <summary>
        ///     The assigner control that we use to adapt the colour override - so it's the attached display for it
        /// </summary>
        protected class BaseColourChangeSwitchControl : AssignerControl
        {
            private readonly BaseColourChangeSwitch m_adaptor;

            /// <summary>
            ///     Construct the BaseColourChangeSwitch
            /// </summary>
            /// <param name="name"></param>
            /// <param name="regularity"></param>
            /// <param name="regular"></param>
            /// <param name="index"></param>
            /// <param name="adaptor"></param>
            public BaseColourChangeSwitchControl(string name, AssignerRegularity regularity, int regular,
                                                 int index, BaseColourChangeSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            /// <summary>
            /// This starts at the default enum value, so the first Prepare carrying that same
            /// colour does not count as a change.
            /// </summary>
            public LedColourType AdaptedFunctionColour { get; private set; }

            /// <summary>
            ///     Forward the value to the adaptor
            /// </summary>
            /// <param name="e"></param>
            public override void Display(ValueEventArgs e)
            {
                var valueEventArgs = e as LedValueEventArgs;
                if (valueEventArgs != null)
                {
                    // Values of any other type are not forwarded; they are only logged below.
                    m_adaptor.ControlDispayValueChanged(valueEventArgs);
                }
                else
                {
                    Logger.TraceEvent(TraceEventType.Error, 0,
                                          "BaseColourChangeSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                                          e.GetType(), typeof(LedValueEventArgs));
                }
            }

            /// <summary>
            ///     Forward the Prepare to the adaptor
            /// </summary>
            /// <param name="e"></param>
            public override void Prepare(PrepareEventArgs e)
            {
                // If the colour has changed, the adaptor should update the function
                if (e.BaseColour != AdaptedFunctionColour)
                {
                    AdaptedFunctionColour = e.BaseColour;

                    // ONLY if we are not forcing a colour should it be applied - then we match our behaviour to the underlying function
                    if (!m_adaptor.generatedBaseColour.HasValue)
                    {
                        m_adaptor.UpdateBaseColour();
                    }
                }

                // Prepare data goes on to the adapter function each time, whether or not the
                // colour changed; the flags choose which parts are copied.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.adapterFunction, m_adaptor.PassLegendsThrough, false, true, true);
            }
        }

        /// <summary>
        ///     Simple class to hold a function, colour and LED status
        /// </summary>
        public class LedFunctionAndColour
        {
            private readonly NetworkFunctionId m_functionId;
            private readonly LedStatus m_ledStatus;
            private readonly LedColourType m_colourToApply;

            /// <summary>
            /// Repeated is the default trigger status, so by default a trigger applies its colour
            /// while its function repeats that LED status.
            /// </summary>
            public LedFunctionAndColour(NetworkFunctionId functionId, LedColourType colourToApply,
                                        LedStatus targetLedStatus = LedStatus.Repeated)
            {
                m_functionId = functionId;
                m_colourToApply = colourToApply;
                m_ledStatus = targetLedStatus;
            }

            public LedFunctionAndColour(FunctionId functionId, LedColourType colourToApply,
                                        LedStatus targetLedStatus = LedStatus.Repeated, AssignerFunctionLocation functionLocation = AssignerFunctionLocation.Cue)
                : this(new NetworkFunctionId(functionId, functionLocation), colourToApply, targetLedStatus) {}

            public NetworkFunctionId FunctionId
            {
                get { return m_functionId; }
            }

            public LedColourType ColourToApply
            {
                get { return m_colourToApply; }
            }

            public LedStatus TargetLedStatus
            {
                get { return m_ledStatus; }
            }
        }

        /// <summary>
        ///     The function that will report as a reaction to losing its underlying switch - which has the right legends
        /// </summary>
        protected class BaseColourChangeSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// This matches the four-character "----" placeholder legend used by the adaptor.
            /// </summary>
            public const int ShortLegendLength = 4;
            private readonly BaseColourChangeSwitch m_adaptor;

            public BaseColourChangeSwitchFunction(string functionToCreateName,
                                                  AssignerRegularity functionToCreateRegularity,
                                                  int functionToCreateRegular, int functionToCreateIndex,
                                                  BaseColourChangeSwitch adaptor, string[] legends, LedColourType baseColour)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                       DisplayAs.Switch, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.All, baseColour, true)
            {
                m_adaptor = adaptor;

                AddLegends(legends);
            }

            /// <summary>
            ///     Anything that goes to this function should reach the control
            /// </summary>
            /// <param name="e"></param>
            protected internal override void Input(ValueEventArgs e)
            {
                Logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                // Input given to the adapter function goes back through the control that is
                // assigned to the original function, so presses reach that function.
                m_adaptor.adapterControl.Send(e);
            }
        }
    }
}
