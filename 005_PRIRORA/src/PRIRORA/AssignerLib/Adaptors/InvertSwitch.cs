/*
 * Presents an existing switch function as an inverted one. A new function takes the original's
 * regularity, regular and index; its switch On and Off inputs are swapped and sent through a
 * private control assigned to the original. In the other direction, LED On and Off values from the
 * original are swapped before reaching the new function's displays, but only while the control's
 * last prepare data marks output Valid; otherwise the new function shows On. The outputAlwaysValid
 * flag changes the prepare data passed on, and makes an invalid output force that On display at
 * once.
 */
namespace PRIRORA.AssignerLib.Adaptors
{
    using System;
    using System.Diagnostics;
    using NetworkTypes;
    using Severity;

    public class InvertSwitch
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("InvertSwitch");
        /// <summary>
        /// Legend used for the inverted function when the caller passes none.
        /// </summary>
        private static readonly string[] defaultFunctionLegends = { "----" };

        private readonly InvertSwitch.InvertSwitchControl invertSwitchControl;
        private readonly InvertSwitch.InvertSwitchFunction invertSwitchFunction;
        /// <summary>
        /// True only when the caller passed no legends; it is handed to the prepare helper.
        /// </summary>
        private readonly bool passLegendsThrough;
        /// <summary>
        /// When true, an incoming prepare whose output is not Valid immediately drives the display
        /// to On.
        /// </summary>
        private readonly bool outputAlwaysValid;

        /// <summary>
        /// The control and the function are built first and the control is assigned to the original
        /// function last, so both fields are set before the assigner can reach them.
        /// </summary>
        public InvertSwitch(
                FunctionId originalFunctionId, 
                string invertSwitchFunctionName, 
                string[] invertSwitchFunctionLegends = null,
                bool outputAlwaysValid = false,
                AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Remote)
        {
            Assigner assigner = Assigner.TheAssigner;
            this.outputAlwaysValid = outputAlwaysValid;

            this.passLegendsThrough = invertSwitchFunctionLegends == null; 

            string[] legends = invertSwitchFunctionLegends ?? defaultFunctionLegends;

            string controlName = invertSwitchFunctionName + "InvertSwitchControl";
            this.invertSwitchControl = new InvertSwitchControl(
                controlName,
                originalFunctionId.Regularity,
                originalFunctionId.Regular,
                originalFunctionId.Index,
                this);

            this.invertSwitchFunction = new InvertSwitchFunction(
                invertSwitchFunctionName,
                originalFunctionId.Regularity,
                originalFunctionId.Regular,
                originalFunctionId.Index,
                this,
                legends);

            assigner.AssignById(this.invertSwitchControl, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// Unlike the FunctionId overload, this one defaults outputAlwaysValid to true.
        /// </summary>
        public InvertSwitch(
                string originalFunctionName,
                AssignerRegularity originalFunctionRegularity,
                int originalFunctionRegular,
                int originalFunctionIndex,
                string invertSwitchFunctionName,
                string[] invertSwitchFunctionLegends = null,
                bool outputAlwaysValid = true,
                AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Remote)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), invertSwitchFunctionName, invertSwitchFunctionLegends, outputAlwaysValid, originalFunctionLocation)
        {
            this.outputAlwaysValid = outputAlwaysValid;
        }

        public bool PassLegendsThrough => this.passLegendsThrough;

        public AssignerFunction InvertedAssignerFunction => this.invertSwitchFunction;

        public FunctionId InvertedFunctionId => this.invertSwitchFunction.Id;

        /// <summary>
        /// Turns the original's LED value into the inverted display. Example: On becomes Off with
        /// the same main and alternate colours. When output is not Valid, the argument is not read
        /// at all, which is what lets Prepare pass null.
        /// </summary>
        protected void ControlDisplayValueChanged(NetworkTypes.LedValueEventArgs ledValueEventArgs)
        {
            NetworkTypes.LedValueEventArgs displayValue;

            // Valid only after a prepare whose OutputValid is Valid has arrived.
            if (this.invertSwitchControl.DisplayDataValid)
            {
                NetworkTypes.LedStatus? invertedLedStatus = null;
                if (ledValueEventArgs.LedStatus == NetworkTypes.LedStatus.On)
                {
                    invertedLedStatus = NetworkTypes.LedStatus.Off;
                }
                else if (ledValueEventArgs.LedStatus == NetworkTypes.LedStatus.Off)
                {
                    invertedLedStatus = NetworkTypes.LedStatus.On;
                }

                // LED statuses other than On and Off leave invertedLedStatus null and are passed
                // through unchanged.
                if (invertedLedStatus != null)
                {
                    // A custom-string LED value keeps its display string, so only the on/off state
                    // flips.
                    if (ledValueEventArgs is CustomStringLedValueEventArgs castLedValueEventArgs)
                    {
                        displayValue = new CustomStringLedValueEventArgs(invertedLedStatus.Value, castLedValueEventArgs.DisplayString, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                    }
                    else
                    {
                        displayValue = NetworkTypes.LedValueEventArgs.Create(invertedLedStatus.Value, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                    }
                }
                else 
                {
                    displayValue = ledValueEventArgs;
                }
            }
            else
            {
                // Without valid output the inverted function shows On, whatever value came in.
                displayValue = NetworkTypes.LedValueEventArgs.On;
            }

            this.invertSwitchFunction.SendToDisplays(displayValue);
        }

        protected class InvertSwitchControl : AssignerControl
        {
            protected InvertSwitch m_adaptor;
            /// <summary>
            /// Null until the first Prepare, so until then DisplayDataValid is false and the
            /// display shows On.
            /// </summary>
            private NetworkTypes.PrepareEventArgs lastPrepareData;

            public InvertSwitchControl(string name, AssignerRegularity regularity, int regular, int index, InvertSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                this.m_adaptor = adaptor;
            }

            public bool DisplayDataValid => this.lastPrepareData != null && this.lastPrepareData.OutputValid == OutputValidity.Valid;

            public override void Display(NetworkTypes.ValueEventArgs e)
            {
                if (!(e is NetworkTypes.LedValueEventArgs valueEventArgs))
                {
                    logger.TraceEvent(TraceEventType.Error, 0, "InvertSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(NetworkTypes.LedValueEventArgs));
                    return;
                }

                this.m_adaptor.ControlDisplayValueChanged(valueEventArgs);
            }

            public override void Prepare(NetworkTypes.PrepareEventArgs e)
            {
                // Stored before the helper and the forced display run, so DisplayDataValid
                // reflects this prepare in ControlDisplayValueChanged.
                this.lastPrepareData = e;
                HelperFunctions.PassOnPrepareData(e, this.m_adaptor.invertSwitchFunction, this.m_adaptor.PassLegendsThrough, true, !this.m_adaptor.outputAlwaysValid, true);

                // Example: with outputAlwaysValid true and OutputValid not Valid, lastPrepareData
                // now makes DisplayDataValid false, so the null argument is never read and On is
                // sent.
                if (this.m_adaptor.outputAlwaysValid == true && e.OutputValid != OutputValidity.Valid) this.m_adaptor.ControlDisplayValueChanged(null);
            }
        }

        protected class InvertSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            protected InvertSwitch m_adaptor;

            /// <summary>
            /// The inverted function is created with LED display, Valid input and output,
            /// normalised units and the default LED colour, and gets the chosen legends.
            /// </summary>
            public InvertSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, InvertSwitch adaptor, string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.LED, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Normalised, LedColourType.Default, true)
            {
                this.m_adaptor = adaptor;
                AddLegends(legends);
            }

            /// <summary>
            /// Only On and Off are swapped; Press, Release, other switch values and non-switch
            /// input are sent on unchanged.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                ValueEventArgs proxyValueEventArgs = e;

                if (e is SwitchValueEventArgs switchValueEventArgs)
                {
                    if (switchValueEventArgs.SwitchValue == SwitchEventType.On)
                    {
                        // The new event keeps the original SurfaceId, so only the switch state
                        // differs.
                        proxyValueEventArgs = new SwitchValueEventArgs(SwitchEventType.Off, switchValueEventArgs.SurfaceId);
                    }
                    else if (switchValueEventArgs.SwitchValue == SwitchEventType.Off)
                    {
                        proxyValueEventArgs = new SwitchValueEventArgs(SwitchEventType.On, switchValueEventArgs.SurfaceId);
                    }
                }

                logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", proxyValueEventArgs);

                this.m_adaptor.invertSwitchControl.Send(proxyValueEventArgs);
            }
        }
    }
}
