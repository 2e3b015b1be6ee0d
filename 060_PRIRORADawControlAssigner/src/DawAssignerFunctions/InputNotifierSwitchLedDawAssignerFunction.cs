using PRIRORA.NetworkTypes;


namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Class that has an LED and listens for events on it
    /// </summary>
    public class InputNotifierSwitchLedDawAssignerFunction : SwitchLedDawAssignerFunction
    {
        #region Fields and Properties

        /// <summary>
        /// The object to notify when we get an input
        /// </summary>
        private readonly SwitchInputNotifierManager m_SwitchInputNotifierManager;

        #endregion // Fields and Properties

        #region Constructors
        /// <summary>
        /// Any manager subclass can be passed in; this class only uses it to queue notifications.
        /// </summary>
        public InputNotifierSwitchLedDawAssignerFunction(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage,
            SwitchInputNotifierManager switchInputNotifierManager,
            bool sendsToDaw = true, bool receivesFromDaw = true, bool? lightWhilstPressed = null,
            DawControl.OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            DawControl.IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, dawControlMessage, sendsToDaw, receivesFromDaw, lightWhilstPressed,
                    outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            m_SwitchInputNotifierManager = switchInputNotifierManager;
        }
        #endregion // Constructors

        /// <summary>
        /// Publish any input to anyone interested
        /// </summary>
        /// <param name="e">the input to publish</param>
        protected override void Input(ValueEventArgs e)
        {
            // Manage passing handling to the SwitchInputNotifierManager assigner.
            // NB This give us the chance to send notifications about switches that don't exist
            // for the current Desk/DAW mode combination.
            m_SwitchInputNotifierManager.PublishQueue(Regular, e);

            // Handle regular input
            base.Input(e);
        }

    }
}
