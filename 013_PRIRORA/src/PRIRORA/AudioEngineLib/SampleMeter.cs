/*
 * A meter block with one input and no outputs that registers a single meter ID and mirrors only
 * its input route to connections. SetInputRoute stores and sends the route, ResendMessages sends
 * it with the block number, and Check compares it with a connection's value.
 */
namespace PRIRORA.AudioEngineLib
{
    using Severity;
    using NetworkTypes;
    using global::AudioEngine;

    public class SampleMeter : MeteredProcessBlock
    {
        private int m_moduleProcessHolder;

        public SampleMeter(ISendsToConnections connections, int meterNum)
            : base(connections, meterNum, new MeterID(0, meterNum))
        {
            Init();
        }

        public override void Init()
        {
            m_moduleProcessHolder = FixedRoutes.SILENCE;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage txMsg = TxMessage.Allocate(200, 128);

                txMsg.AddInt(Num);
                txMsg.AddInt(m_moduleProcessHolder);

                connectionsForResend.SendMessage(txMsg, false);
            }
        }

        public override int NumOutputs
        {
            get
            {
                return 0;
            }
        }

        public override int NumInputs
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The input index is ignored because there is only one input, so any index sets the same
        /// route.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_moduleProcessHolder = route;
                SendIntMessage(202, m_moduleProcessHolder);
            }
        }

        public override int GetInputRoute(int input)
        {
            int currentInputRoute;
            // Read under the lock so the value is ordered against a concurrent SetInputRoute.
            lock (m_lock)
            {
                currentInputRoute = m_moduleProcessHolder;
            }
            return currentInputRoute;
        }

#region CheckCollection Methods

        public override bool Check(Connection connection)
        {
            return CheckInt(connection, 203, "sample meter input route", m_moduleProcessHolder);
        }

#endregion
    }
}
