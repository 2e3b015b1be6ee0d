/*
 * A delay block whose maximum length depends on which DSP option is active. It resends and checks
 * its in state, input route and delay length in samples.
 */
namespace PRIRORA.AudioEngineLib
{

    public class LongDelayProcess: DelayProcess
    {
        #region Constructors
        public LongDelayProcess(ISendsToConnections connections, int delayNum)
            : base(connections, delayNum, 904, 902, 906, FixedRoutes.LONG_DELAY_START_SLOT)
        {
            Init();
        }
        #endregion

        #region Properties

        public override uint MaxDelaySamples
        {
            get
            {
                // Live is tested first, so if both options were set the limit is 192000, and with
                // neither set it is 0.
                if (Options.Options.UsesLiveDsp)
                {
                    return 192000;
                }
                else if (Options.Options.UsesBroadcastDsp)
                {
                    return 288000;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sealed because the constructor calls it, so no subclass override runs during
        /// construction.
        /// </summary>
        public override sealed void Init()
        {
            m_inputRoute = FixedRoutes.SILENCE;
            // The delay resets to the base class's MinDelaySamples value.
            m_delaySamples = MinDelaySamples;
        }

        /// <summary>
        /// Send current state over the network to all clients
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage txMsg = TxMessage.Allocate(900, 128);

                txMsg.AddInt(Num);
                txMsg.AddBool(m_inState);
                txMsg.AddInt(m_inputRoute);
                txMsg.AddUInt(m_delaySamples);

                connectionsForResend.SendMessage(txMsg, false);
            }
        }
        #endregion

#region IDelayProcess Members
        public override bool Check(Connection connection)
        {
            // The &= operator runs all three checks even after a failure, and the result is true
            // only if all of them matched.
            bool result = CheckBool(connection, 903, "long delay inState", m_inState);
            result &= CheckInt(connection, 905, "long delay input route", m_inputRoute);
            return result &= CheckUInt(connection, 907, "long delay sample length", m_delaySamples);
        }

#endregion
    }
}
