/*
 * Merges two underlying assigner functions, an Off one and an On one, into one combined switch
 * function that the assigner can drive. The constructor builds the combined function and one
 * pass-on control per FunctionType, and assigns each control to its original function when that id
 * is non-null. Prepare data and LED values coming back through those controls are stored per
 * function type. They reach the combined function only when they belong to the active function or
 * to a configured legend, colour or output source. Switch input on the combined function goes the
 * other way, to the control of the active function unless input is locked or remapped. Subclasses
 * pick the active function through SetActiveFunction, for example from the prepare-data hook.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class TwoToOneSwitchBase
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TwoToOneSwitch");
        /// <summary>
        /// Used as the combined function's legends when the caller passes none.
        /// </summary>
        private static readonly string[] emptyLegends = {"----"};

        // Setting for current situation
        private readonly BaseTwoOneAdaptor _combinedSwitchFunction;
        /// <summary>
        /// Starts as OffFunction, the enum's zero value, so the Off function is active until
        /// SetActiveFunction changes it.
        /// </summary>
        private FunctionType _currentFunctionType;
        private readonly bool _emptyLegendsNeeded;
        private readonly FunctionType? _functionTypeToPullLegendsFrom;
        private readonly FunctionType? _functionTypeToPullColourFrom;
        private readonly FunctionType? _functionTypeToReceiveInput;
        private readonly FunctionType? _functionTypeToSupplyOutput;
        /// <summary>
        /// True only while the last value sent down was Press, so a switch of active function can
        /// release it first.
        /// </summary>
        private bool _holdingSwitchButtonDown;
        private readonly bool _mapSwitchOnOffToLockedOutput;

        // Things that are set up when constructed
        private readonly Dictionary<FunctionType, PassOnAssignerControl> _passOnAssignerControls =
            new Dictionary<FunctionType, PassOnAssignerControl>();

        /// <summary>
        /// Latest LED value per function type, kept even for inactive functions so a later switch
        /// can resend it at once.
        /// </summary>
        private readonly Dictionary<FunctionType, LedValueEventArgs> _storedLedValueArgs =
            new Dictionary<FunctionType, LedValueEventArgs>();

        /// <summary>
        /// Latest prepare data per function type; null means nothing has arrived from that function
        /// yet.
        /// </summary>
        private readonly Dictionary<FunctionType, PrepareEventArgs> _storedPrepareData =
            new Dictionary<FunctionType, PrepareEventArgs>();

        protected TwoToOneSwitchBase(NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId,
            FunctionId combinedFunctionId, string[] combinedFunctionLegends = null,
            FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null,
            FunctionType? lockInputTo = null, FunctionType? lockOutputFrom = null,
            bool mapSwitchOnOffToLockedOutput = false)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Creating switch for Off " +
                                                              (offOriginalFunctionId != null
                                                                  ? offOriginalFunctionId.Name
                                                                  : "Null") + ", On " +
                                                              (onOriginalFunctionId != null
                                                                  ? onOriginalFunctionId.Name
                                                                  : "Null") + ", Combined " +
                                                              combinedFunctionId.Name);

            // Store local copies of args
            var assigner = Assigner.TheAssigner;
            // True only when the caller gave neither explicit legends nor a function to pull
            // legends from; it is passed to HelperFunctions.PassOnPrepareData on every legend
            // refresh.
            _emptyLegendsNeeded = (combinedFunctionLegends == null) && (pullLegendsFrom == null);
            _functionTypeToPullLegendsFrom = pullLegendsFrom;
            var combinedLegends = combinedFunctionLegends ?? emptyLegends;
            _functionTypeToPullColourFrom = pullColourFrom;
            _functionTypeToReceiveInput = lockInputTo;
            _functionTypeToSupplyOutput = lockOutputFrom;
            _mapSwitchOnOffToLockedOutput = mapSwitchOnOffToLockedOutput;

            // Create stuff
            _combinedSwitchFunction = new BaseTwoOneAdaptor(combinedFunctionId, combinedLegends, this);

            // Walks both FunctionType values: OffFunction takes the off id, and every other value,
            // here OnFunction, takes the on id.
            foreach (FunctionType functionType in Enum.GetValues(typeof(FunctionType)))
            {
                var originalFunctionId = functionType == FunctionType.OffFunction
                    ? offOriginalFunctionId
                    : onOriginalFunctionId;

                // Both controls share the combined function's regularity, regular and index. With
                // a combined name "Mix" the Off control is named
                // "Mix.TwoToOneSwitch.OffFunctionControl".
                var passOnAssignerControl = new PassOnAssignerControl(
                    combinedFunctionId.Name + ".TwoToOneSwitch." + functionType + "Control",
                    combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index,
                    functionType, this);
                _passOnAssignerControls[functionType] = passOnAssignerControl;
                // Seeding null entries lets the indexer reads in the legend and LED paths succeed
                // before any data arrives, and those paths skip null.
                _storedPrepareData[functionType] = null;
                _storedLedValueArgs[functionType] = null;

                // A null id leaves that control unassigned, so its stored entries stay null and
                // nothing from that side is ever forwarded.
                if (originalFunctionId != null)
                {
                    assigner.AssignById(passOnAssignerControl, originalFunctionId, originalFunctionId.Location);
                }
            }
        }

        public AssignerFunction CombinedSwitchFunction => _combinedSwitchFunction;

        public ControlId GetControlIdForFunctionType(FunctionType funcType)
        {
            return _passOnAssignerControls[funcType].Id;
        }

        private void ApplyLegendsFromConfiguredFunction()
        {
            // Reads only the active function's prepare data; nothing is applied until that
            // function has sent some.
            var data = _storedPrepareData[_currentFunctionType];
            if (data != null)
            {
                // Colour is passed through from the active function only when no fixed colour
                // source is configured.
                HelperFunctions.PassOnPrepareData(data, _combinedSwitchFunction, _emptyLegendsNeeded,
                    _functionTypeToPullColourFrom == null, true, true);
            }
        }

        /// <summary>
        /// Hook run on every prepare-data arrival, before legends are refreshed; the base does
        /// nothing, and subclasses may call SetActiveFunction here.
        /// </summary>
        protected virtual void UpdateActiveFunctionOnControlPrepareDataChaged(FunctionType functionType,
            PrepareEventArgs prepareData)
        {
        }

        private void DealWithPrepDataFromFunction(FunctionType functionType, PrepareEventArgs prepData)
        {
            _storedPrepareData[functionType] = prepData;
            UpdateActiveFunctionOnControlPrepareDataChaged(functionType, prepData);

            // Compared after the hook, so a switch made by the hook is already reflected in
            // _currentFunctionType.
            if (functionType == _currentFunctionType)
            {
                ApplyLegendsFromConfiguredFunction();
            }

            // A pinned legend source overrides, and runs after, the active-function refresh, so
            // its legends win whichever function is active.
            if (functionType == _functionTypeToPullLegendsFrom)
            {
                _combinedSwitchFunction.ReplaceLegends(_storedPrepareData[functionType].Legends, true);
            }

            if (functionType == _functionTypeToPullColourFrom)
            {
                _combinedSwitchFunction.SetBaseColour(_storedPrepareData[functionType].BaseColour, true);
            }
        }

        private void SendLatestLedValueForInputToCombinedFunction()
        {
            // A locked output source beats the active function. With lockOutputFrom set to
            // OnFunction and Off active, the LED still shows the On function's value.
            var fnToUseForLed = _functionTypeToSupplyOutput ?? _currentFunctionType;
            var value = _storedLedValueArgs[fnToUseForLed];
            if (value != null)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                    $"Sending to Displays of {_combinedSwitchFunction.Name}, {_combinedSwitchFunction.Regularity}, {_combinedSwitchFunction.Regular}");
                _combinedSwitchFunction.SendToDisplays(value);
            }
        }

        private void DealWithDisplayFromFunction(FunctionType functionType, LedValueEventArgs args)
        {
            // Update data for when we need to update (Active function could be out of step)
            _storedLedValueArgs[functionType] = args;

            var functionForLed = _functionTypeToSupplyOutput ?? _currentFunctionType;
            // Only the function currently chosen for LED output is forwarded now; other values
            // just wait in the store.
            if (functionType == functionForLed)
            {
                SendLatestLedValueForInputToCombinedFunction();
            }
        }

        protected void SetActiveFunction(bool useOnFunction)
        {
            var newFunctionType = useOnFunction ? FunctionType.OnFunction : FunctionType.OffFunction;
            // Setting the function that is already active does nothing, not even a refresh.
            if (_currentFunctionType != newFunctionType)
            {
                // Releases the old function before switching, so a button held across the switch
                // isn't left pressed on a function that no longer gets input.
                if (_holdingSwitchButtonDown)
                {
                    _holdingSwitchButtonDown = false;
                    _passOnAssignerControls[_currentFunctionType].Send(SwitchValueEventArgs.Release);
                }

                s_trace.TraceEvent(TraceEventType.Information, 0,
                    $"Switching active function from {_currentFunctionType} to {newFunctionType}");
                _currentFunctionType = newFunctionType;
                // Legends and LEDs are refreshed from stored data, so the combined function shows
                // the new function's state without waiting for fresh messages.
                ApplyLegendsFromConfiguredFunction();
                SendLatestLedValueForInputToCombinedFunction();
            }
        }

        private void NewValueFromFunction(SwitchValueEventArgs args)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "Adaptor sending {0} to underlying function via control for {1}.", args.SwitchValue, _currentFunctionType);
            var switchArgs = args;
            // Default target: the locked input function if configured, otherwise the active one.
            var functionToSendTo = _functionTypeToReceiveInput ?? _currentFunctionType;
            // Remapping example with lockOutputFrom set to OnFunction: Off is sent unchanged to
            // the On control, while On becomes Off and goes to the Off control. Other values, such
            // as Press, keep the default target.
            if (_mapSwitchOnOffToLockedOutput)
            {
                if (_functionTypeToSupplyOutput == null)
                {
                    // Without a locked output function the remap is skipped and the value goes to
                    // the default target.
                    s_trace.TraceEvent(TraceEventType.Error,
                        "NewValueFromFunction: mapSwitchOnOffToLockedOutput specified, but no locked output function specified");
                }
                else
                {
                    var lockedOutputFn = _functionTypeToSupplyOutput.Value;
                    switch (args.SwitchValue)
                    {
                        case SwitchEventType.Off:
                            functionToSendTo = lockedOutputFn;
                            break;
                        case SwitchEventType.On:
                            switchArgs = new SwitchValueEventArgs(SwitchEventType.Off, args.SurfaceId);
                            functionToSendTo = lockedOutputFn == FunctionType.OffFunction
                                ? FunctionType.OnFunction
                                : FunctionType.OffFunction;
                            break;
                    }
                }
            }

            // Any value other than Press clears the held flag, including one turned into Off by
            // the remap.
            _holdingSwitchButtonDown = switchArgs.SwitchValue == SwitchEventType.Press;
            _passOnAssignerControls[functionToSendTo].Send(switchArgs);
        }


        // Function for assigner to send stuff to
        private class BaseTwoOneAdaptor : AssignerFunction
        {
            private readonly TwoToOneSwitchBase _parent;

            /// <summary>
            /// Registered as a Select display in index units with green, red and amber LEDs, and
            /// takes the given legends as its options.
            /// </summary>
            public BaseTwoOneAdaptor(FunctionId functionId, string[] functionOptions, TwoToOneSwitchBase parent)
                : base(functionId, DisplayAs.Select, null, InputValidity.When_valid, OutputValidity.When_valid,
                    DisplayUnits.Index, LedColourType.GreenRedAmber, true)
            {
                _parent = parent;
                AddLegends(functionOptions);
            }

            /// <summary>
            /// Non-switch values are traced as errors and dropped; switch values go to the parent
            /// for routing.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                var switchArgs = e as SwitchValueEventArgs;
                if (switchArgs == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "TwoToOneSwitchFunction.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }

                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor function received input {0}",
                    switchArgs.SwitchValue);
                _parent.NewValueFromFunction(switchArgs);
            }
        }

        // Catch the original system's responses
        private class PassOnAssignerControl : AssignerControl
        {
            /// <summary>
            /// Tags every message from the original function with its side, so the parent knows
            /// which store to update.
            /// </summary>
            private readonly FunctionType _functionType;
            private readonly TwoToOneSwitchBase _parent;

            public PassOnAssignerControl(string name, AssignerRegularity asRegularity, int instance, int srbIndex,
                FunctionType functionType, TwoToOneSwitchBase parent)
                : base(name, asRegularity, instance, srbIndex)
            {
                _parent = parent;
                _functionType = functionType;
            }

            public override void Prepare(PrepareEventArgs e)
            {
                _parent.DealWithPrepDataFromFunction(_functionType, e);
            }

            /// <summary>
            /// Only LED values are forwarded; any other display value is traced and dropped.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                var args = e as LedValueEventArgs;
                if (args == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "TwoToOneSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                        e.GetType(), typeof (LedValueEventArgs));
                    return;
                }
                _parent.DealWithDisplayFromFunction(_functionType, args);
            }
        }

        /// <summary>
        /// OffFunction being first makes it the zero value, which is what _currentFunctionType
        /// starts as.
        /// </summary>
        public enum FunctionType
        {
            OffFunction,
            OnFunction
        }
    }

    /// <summary>
    /// Shows the On function while it reports output validity When_valid and falls back to the Off
    /// function otherwise.
    /// </summary>
    public class TwoToOneSwitchWhenValid : TwoToOneSwitchBase
    {
        public TwoToOneSwitchWhenValid(NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId,
            FunctionId combinedFunctionId, string[] combinedFunctionLegends = null,
            FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null)
            : base(offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, combinedFunctionLegends,
                pullLegendsFrom, pullColourFrom)
        {
        }

        protected override void UpdateActiveFunctionOnControlPrepareDataChaged(FunctionType functionType,
            PrepareEventArgs prepareData)
        {
            base.UpdateActiveFunctionOnControlPrepareDataChaged(functionType, prepareData);
            // Only the On function's prepare data decides. When_valid makes On active, and any
            // other OutputValid makes Off active.
            if (functionType == FunctionType.OnFunction)
                // Nothing happens on Off function
            {
                var valid = prepareData.OutputValid == OutputValidity.When_valid;
                SetActiveFunction(valid);
            }
        }
    }
}
