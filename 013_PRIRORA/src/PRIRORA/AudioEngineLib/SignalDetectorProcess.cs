/*
 * Holds the settings of one signal detector block, which are one input route and a threshold, and
 * sends each change as it is made. Setters update their field under m_lock and then send a
 * message. ResendMessages replays both values as one STATE message, and Check compares them with
 * the connection. The block has a single meter whose ID number equals its block number.
 */
using PRIRORA.NetworkTypes;
using static PRIRORA.AudioEngineLib.SignalDetectorTxMessageHandler;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
    /// Represents a ProcessBlock for a Signal Detector
    /// </summary>
    public sealed class SignalDetectorProcess : MeteredProcessBlock, IInOutProcess
    {
		public const int NumLegs = 1;

        #region Fields
        private int inputRoute;
        private float threshold;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Constructs the instance
        /// </summary>
        /// <param name="connections">The connections</param>
        public SignalDetectorProcess(ISendsToConnections connections, int blockNum) : 
            base(connections, blockNum, new MeterID(MeterID.DetectorTypes.MAIN_METER_SIGNAL_DETECTOR, blockNum))
        {
            Init();
        }
        #endregion Constructors

        #region Properties
        public override int NumInputs
        {
            get { return NumLegs; }
        }
        public override int NumOutputs
        {
            get { return NumLegs; }
        }
        #endregion Properties

        #region Methods
        public override void Init()
        {
            inputRoute = FixedRoutes.SILENCE;
            threshold = 0.0f;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(TxMessageID.STATE, 128);
                msg.AddUInt((uint)Num);
                msg.AddBool(m_used);
                msg.AddUInt((uint)inputRoute);
                msg.AddFloat(threshold);
                connectionsForResend.SendMessage(msg, false);
            }
        }

        /// <summary>
        /// The block has one input, so the route goes into a single field whatever the index,
        /// though the index is still sent with the route.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                inputRoute = route;
                SendIntIntMessage(TxMessageID.INPUT_ROUTE, input, inputRoute);
            }
        }

        /// <summary>
        /// Returns the single stored route for any input index.
        /// </summary>
        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return inputRoute;
            }
        }

        public void SetThreshold(float threshold)
        {
            lock (m_lock)
            {
                this.threshold = threshold;
                SendFloatMessage(TxMessageID.THRESHOLD, this.threshold);
            }
        }

        /// <summary>
        /// With one output per block this reduces to the start slot plus Num plus output, so block
        /// 5 output 0 maps to SIGNAL_DETECTOR_START_SLOT + 5.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return FixedRoutes.SIGNAL_DETECTOR_START_SLOT + Num * NumOutputs + output;
        }
        /// <summary>
        /// Always reports true and ignores writes, so this block has no in/out switch.
        /// </summary>
        public bool InState { get { return true; } set {} }
        /// <summary>
        /// All three comparisons run before the results are combined, so a failed route check does
        /// not skip the others.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool status1 = CheckInt(connection, (int)RxMessageID.INPUT_ROUTE,
                "Signal Detector inputRoute", inputRoute);
            bool status2 = CheckBool(connection, (int)RxMessageID.USED,
                "Signal Detector used", m_used);
            bool status3 = CheckFloat(connection, (int)RxMessageID.THRESHOLD,
                "Signal Detector threshold", threshold);
            return status1 && status2 && status3;
        }
        #endregion Methods
    }
}
