using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    ///     This is a switch with an enabled/available state set by the "AssignerFunction.SetEnable" function
    /// </summary>
    public class DisableableSwitch
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("DisableableSwitch");
        private static readonly string[] InitialLegends = { "----" };

        private readonly DisableableSwitchControl adapterControl;
        private readonly DisableableSwitchFunction adapterFunction;

        public DisableableSwitch(FunctionId originalFunctionId, string disableableSwitchFunctionName,
                                 AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Cue)
        {
            var assigner = Assigner.TheAssigner;

            string[] legends = InitialLegends;

            var hybridFunctionControlName = disableableSwitchFunctionName + "DisableableSwitchControl";

            adapterControl = new DisableableSwitchControl(hybridFunctionControlName, originalFunctionId.Regularity,
                                                          originalFunctionId.Regular, originalFunctionId.Index, this);

            adapterFunction = new DisableableSwitchFunction(disableableSwitchFunctionName, originalFunctionId.Regularity,
                                                            originalFunctionId.Regular, originalFunctionId.Index, this,
                                                            legends);

            // The original function is given only an id and a location, so the same wrapper can
            // adapt a function on either location.
            assigner.AssignById(adapterControl, originalFunctionId,
                                originalFunctionLocation);
        }

        /// <summary>
        /// Builds a FunctionId from its parts. The location is passed on separately, because that
        /// FunctionId does not carry it.
        /// </summary>
        public DisableableSwitch(string originalFunctionName,
                                 AssignerRegularity originalFunctionRegularity,
                                 int originalFunctionRegular, int originalFunctionIndex,
                                 string disableableSwitchFunctionName,
                                 AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Cue)
            :
                this(new FunctionId(
                         originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                     disableableSwitchFunctionName, originalFunctionLocation) {}

        public AssignerFunction DisableableAssignerFunction
        {
            get { return adapterFunction; }
        }

        public FunctionId DisableableFunctionId
        {
            get { return adapterFunction.Id; }
        }

        /// <summary>
        /// True maps to Disabled and false to Enabled. Calling it again with the same value sets
        /// the same state again.
        /// </summary>
        public void SetAdaptorFunctionDisable(bool disabled)
        {
            adapterFunction.SetEnable(disabled ? FunctionEnableState.Disabled : FunctionEnableState.Enabled);
        }

        protected void ControlDisplayValueChanged(ValueEventArgs valueEventArgs)
        {
            adapterFunction.SendToDisplays(valueEventArgs);
        }

        /// <summary>
        ///     The control we underly the underlying function (and send stuff to)
        /// </summary>
        protected class DisableableSwitchControl : AssignerControl
        {
            protected readonly DisableableSwitch m_adaptor;

            public DisableableSwitchControl(string name, AssignerRegularity regularity, int regular,
                                                int index, DisableableSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                m_adaptor.ControlDisplayValueChanged(e);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, m_adaptor.adapterFunction, true, true, true, true);
            }
        }

        /// <summary>
        ///     The function we use as a proxy and wrapper - it reports data from the underlying function
        /// </summary>
        protected class DisableableSwitchFunction : DisableableAssignerFunction
        {
            private readonly DisableableSwitch m_adaptor;

            public DisableableSwitchFunction(string functionToCreateName,
                                                 AssignerRegularity functionToCreateRegularity,
                                                 int functionToCreateRegular, int functionToCreateIndex,
                                                 DisableableSwitch adaptor, string[] initialLegends)
                : base(
                    functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                    DisplayAs.Switch, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.All, 0)
            {
                m_adaptor = adaptor;

                AddLegends(initialLegends);
            }


            /// <summary>
            /// Input is not checked against the enable state here. It is sent straight to the
            /// original function through the control's Send.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                Logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);

                m_adaptor.adapterControl.Send(e);
            }
        }
    }
}
