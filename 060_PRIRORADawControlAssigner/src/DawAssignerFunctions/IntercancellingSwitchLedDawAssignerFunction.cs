using PRIRORA.DawControl.Assigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;


namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Class that is linked to an LED allocated to an action. Momentarily enabling any public
    /// functionality causes all linked functions to cancel. This is typically used for the displaying
    /// dynamics transients/gain reducing lights for example.
    /// </summary>
    public class IntercancellingSwitchLedDawAssignerFunction : SwitchLedDawAssignerFunction
    {
        #region Fields
        /// <summary>
        /// The last value sent to displays is remembered, and it is null until the first send.
        /// </summary>
        private LedValueEventArgs m_CurrentValue;

        /// <summary>
        /// Class to manage the set of MomentarySwitchLedAssignerFunction
        /// </summary>
        private readonly MomentarySwitchLedDawAssignerFunctionIntercancelSet m_QueryList;
        #endregion // Fields

        #region ctor
        public IntercancellingSwitchLedDawAssignerFunction(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage,
            MomentarySwitchLedDawAssignerFunctionIntercancelSet intercancelSet, bool receivesFromDaw = true,
            bool lightWhilstPressed = false,
            DawControl.OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            DawControl.IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, dawControlMessage, true, receivesFromDaw, lightWhilstPressed,
                    outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            // Registering in the constructor puts every instance into its set, and there is no
            // removal.
            m_QueryList = intercancelSet;
            intercancelSet.AddSwitchFunction(this);
        }
        #endregion // ctor

        public bool IsPressed()
        {
            // A function counts as pressed whenever its LED is showing anything other than off.
            return (null != m_CurrentValue) && (LedStatus.LedOff != m_CurrentValue.LedStatus);
        }

        public void InjectRelease()
        {
            // The injected release goes through Input, so it is sent on normally like a real
            // release.
            Input(SwitchValueEventArgs.Release);
        }

        protected override void Input(ValueEventArgs e)
        {
            // Sibling functions are released before this press is handled, so at most one function
            // in the set stays lit.
            if ((e is SwitchValueEventArgs sVEA) && (SwitchEventType.Press == sVEA.SwitchValue))
            {
                m_QueryList.ActOnFunctionPress(this);
            }

            base.Input(e);
        }

        public override void SendToDisplays(ValueEventArgs e)
        {
            // A value that is not an LED value stores null here, which makes IsPressed return
            // false.
            m_CurrentValue = e as LedValueEventArgs;
            base.SendToDisplays(e);
        }
    }
}
