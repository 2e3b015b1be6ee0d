using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    ///     This is a switch with an enabled/available state set by two functions governing the enabled state of the input and
    ///     output - usually the
    ///     input disabled switch's disable when inactive (with NoJ) and the output has the same settings for disable when
    ///     inactive as the function
    /// </summary>
    public class DisableableSwitchControl
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("DisableableSwitchControl");
        private static readonly string[] InitialLegends = {""};

        private readonly DisableableSwitchControlControl adapterControl;

        private readonly DisableableSwitchControlFunction adapterFunction;

        public DisableableSwitchControl(string wrappedPrefix, AssignerRegularity regularity, int regular,
                                            int index, FunctionId disableInputFunctionId = null,
                                            FunctionId disableOutputFunctionId = null)
        {
            // At least one disable function is required; with neither, nothing would ever set the
            // input or output validity.
            PriroraAssert.Assert(disableInputFunctionId != null || disableOutputFunctionId != null,
                             "DisableableSwitchControl expected to have an disable input or output functionId");

            string[] legends = InitialLegends;

            adapterControl = new DisableableSwitchControlControl(wrappedPrefix + ".DisableableSwitchControl", regularity,
                                                                 regular, index, this);

            adapterFunction = new DisableableSwitchControlFunction(wrappedPrefix + ".DisableableSwitchFunction", regularity,
                                                                   regular, index, this, legends);


            //We can be adapting an input function
            if (disableInputFunctionId != null)
            {
                // The control is given the wrapped prefix and the adaptor's regularity, regular
                // and index; disableInputFunctionId is only tested for null.
                var disableInputControl = new EventAssignerControl(wrappedPrefix + ".IsInputDisabled",
                                                                   regularity, regular, index);
                // Only the event handler keeps this control referenced; no field holds it.
                disableInputControl.DisplayChanged += InputDisabledDisplayChanged;
            }

            // Or an output one - or both...
            if (disableOutputFunctionId != null)
            {
                var disableOutputControl = new EventAssignerControl(wrappedPrefix + ".IsOutputDisabled",
                                                                    regularity, regular, index);
                disableOutputControl.DisplayChanged += OutputDisabledDisplayChanged;
            }
        }

        /// <summary>
        ///     Holds the detected state of the InputDisabled input led function
        /// </summary>
        internal bool InputDisabled { get; private set; }

        /// <summary>
        ///     Holds the detected state of the OutputDisabled input led function
        /// </summary>
        internal bool OutputDisabled { get; private set; }

        private void InputDisabledDisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            var ledValueEventArgs = valueEventArgs as LedValueEventArgs;
            if (ledValueEventArgs == null)
            {
                Logger.TraceEvent(TraceEventType.Warning, 0,
                                      $"InputValidity Unexpected ValueEventArgs. Expected LedValueEventArgs, got {valueEventArgs}");
                return;
            }

            // Any LED status other than Valid counts as disabled.
            InputDisabled = !(ledValueEventArgs.LedStatus == LedStatus.Valid);
            // Validity is worked out again at once, so it does not wait for the next Prepare.
            adapterControl.SelectFunction();
        }

        private void OutputDisabledDisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            var ledValueEventArgs = valueEventArgs as LedValueEventArgs;
            if (ledValueEventArgs == null)
            {
                Logger.TraceEvent(TraceEventType.Warning, 0,
                                      $"OutputValidity Unexpected ValueEventArgs. Expected LedValueEventArgs, got {valueEventArgs}");
                return;
            }

            OutputDisabled = !(ledValueEventArgs.LedStatus == LedStatus.Valid);
            adapterControl.SelectFunction();
        }

        protected void ControlDisplayValueChanged(ValueEventArgs valueEventArgs)
        {
            adapterFunction.SendToDisplays(valueEventArgs);
        }

        /// <summary>
        ///     The control we send the data to
        /// </summary>
        protected class DisableableSwitchControlControl : AssignerControl
        {
            protected readonly DisableableSwitchControl m_adaptor;
            private PrepareEventArgs m_copiedPrepareEventArgs;

            /// <summary>
            ///     Construct the DisableableSwitch function
            /// </summary>
            /// <param name="name"></param>
            /// <param name="regularity"></param>
            /// <param name="regular"></param>
            /// <param name="index"></param>
            /// <param name="adaptor"></param>
            public DisableableSwitchControlControl(string name, AssignerRegularity regularity, int regular,
                                                       int index, DisableableSwitchControl adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            /// <summary>
            ///     Forward the value to the adaptor
            /// </summary>
            /// <param name="e"></param>
            public override void Display(ValueEventArgs e)
            {
                m_adaptor.ControlDisplayValueChanged(e);
            }

            /// <summary>
            ///     Because it's our adaptor's presence in the assigner universe that matters, we pass prepare events to it for
            ///     assignment
            /// </summary>
            /// <param name="e"></param>
            public override void Prepare(PrepareEventArgs e)
            {
                // A copy is kept so that SelectFunction can redo validity later, when a disable
                // LED changes, without using the caller's event args.
                m_copiedPrepareEventArgs = (PrepareEventArgs)e.Clone();

                // Validity is set from the new copy before the prepare data is passed on.
                SelectFunction();

                // The two false flags leave the validities to SelectFunction, so the copied
                // prepare data cannot undo a disable.
                HelperFunctions.PassOnPrepareData(m_copiedPrepareEventArgs, m_adaptor.adapterFunction,
                                                      true, true, false, false);

            }

            internal void SelectFunction()
            {
                // Until the first Prepare arrives there is no copy, so both validities stay
                // Invalid, which matches how the function is constructed.
                var valid = m_adaptor.InputDisabled || m_copiedPrepareEventArgs == null
                                ? InputValidity.Invalid
                                : m_copiedPrepareEventArgs.InputValid;

                var outValid = m_adaptor.OutputDisabled || m_copiedPrepareEventArgs == null
                                        ? OutputValidity.Invalid
                                        : m_copiedPrepareEventArgs.OutputValid;

                m_adaptor.adapterFunction.SetInputValidity(valid, true);
                m_adaptor.adapterFunction.SetOutputValidity(outValid, true);
            }
        }

        /// <summary>
        ///     The function we use as a proxy and wrapper - it reports data from the underlying function
        /// </summary>
        protected class DisableableSwitchControlFunction : AssignerFunction
        {
            private readonly DisableableSwitchControl m_adaptor;

            public DisableableSwitchControlFunction(string functionToCreateName,
                                                        AssignerRegularity functionToCreateRegularity,
                                                        int functionToCreateRegular, int functionToCreateIndex,
                                                        DisableableSwitchControl adaptor, string[] initialLegends)
                : base(
                    functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                    DisplayAs.Switch, null, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.All, 0, true)
            {
                m_adaptor = adaptor;
                AddLegends(initialLegends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                Logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                m_adaptor.adapterControl.Send(e);
            }
        }
    }
}
