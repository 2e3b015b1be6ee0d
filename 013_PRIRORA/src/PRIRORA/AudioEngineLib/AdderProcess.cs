/*
 * Models one DSP adder with three inputs and a single output, each input having a route and a
 * gain. Setters change the cached value under m_lock and send one change message. ResendMessages
 * rebuilds the whole configuration from the cache in a single message. Check hands the cached
 * values to the base-class checks for a connection.
 */
namespace PRIRORA.AudioEngineLib
{
    public class AdderProcess : ProcessBlock, IGainProcess
    {
        /// <summary>
        /// Routes for inputs 0, 1 and 2, FixedRoutes.SILENCE until set.
        /// </summary>
        private int m_routeA;
        private int m_routeB;
        private int m_routeC;
        /// <summary>
        /// Gains are kept as double but sent and checked as float.
        /// </summary>
        private double m_gainA;
        private double m_gainB;
        private double m_gainC;

        public AdderProcess(ISendsToConnections connections, int adderNum)
            : base(connections, adderNum)
        {
            Init();
        }

        /// <summary>
        /// Called from the constructor. It resets to silent inputs with 0.0 gain, changes only the
        /// cache and sends nothing.
        /// </summary>
        public override void Init()
        {
            m_routeA = FixedRoutes.SILENCE;
            m_routeB = FixedRoutes.SILENCE;
            m_routeC = FixedRoutes.SILENCE;
            m_gainA = 0.0;
            m_gainB = 0.0;
            m_gainC = 0.0;
        }

        public override int NumOutputs
        {
            get
            {
                return 1;
            }
        }

        public override int NumInputs
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// There is one output, so the argument is ignored. For example, adder 3 always uses
        /// ADDER_START_SLOT + 3.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return FixedRoutes.ADDER_START_SLOT + m_num;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Message layout is Num, then for each input its index, route and gain as float.
                TxMessage message = TxMessage.Allocate(Ex.ADDERPROC_CONFIG, 128);
                message.AddInt(Num);

                message.AddInt(0);
                message.AddInt(m_routeA);
                message.AddFloat((float)m_gainA);

                message.AddInt(1);
                message.AddInt(m_routeB);
                message.AddFloat((float)m_gainB);

                message.AddInt(2);
                message.AddInt(m_routeC);
                message.AddFloat((float)m_gainC);

                connectionsForResend.SendMessage(message, false);
            }
        }

        /// <summary>
        /// Only inputs 0 to 2 are stored and sent; any other index is ignored without a message.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                if (input == 0)
                {
                    m_routeA = route;
                    SendIntIntMessage(Ex.ADDERPROC_IN_ROUTE, 0, m_routeA);
                }
                else if (input == 1)
                {
                    m_routeB = route;
                    SendIntIntMessage(Ex.ADDERPROC_IN_ROUTE, 1, m_routeB);
                }
                else if (input == 2)
                {
                    m_routeC = route;
                    SendIntIntMessage(Ex.ADDERPROC_IN_ROUTE, 2, m_routeC);
                }
            }
        }

        /// <summary>
        /// An index outside 0 to 2 returns SILENCE.
        /// </summary>
        public override int GetInputRoute(int input)
        {
            int route = FixedRoutes.SILENCE;

            lock (m_lock)
            {
                if (input == 0)
                    route = m_routeA;
                else if (input == 1)
                    route = m_routeB;
                else if (input == 2)
                    route = m_routeC;
            }

            return route;
        }

        /// <summary>
        /// Input A has no route property of its own; it is set through SetInputRoute(0, route).
        /// </summary>
        public int InputRouteB
        {
            set
            {
                SetInputRoute(1, value);
            }
        }

        public int InputRouteC
        {
            set
            {
                SetInputRoute(2, value);
            }
        }

        /// <summary>
        /// Sets input A's gain at index 0, while GainB and GainC set indices 1 and 2.
        /// </summary>
        public double Gain
        {
            set
            {
                lock (m_lock)
                {
                    m_gainA = value;
                    SendIntFloatMessage(Ex.ADDERPROC_GAIN, 0, (float)m_gainA);
                }
            }
        }

        public double GainB
        {
            set
            {
                lock (m_lock)
                {
                    m_gainB = value;
                    SendIntFloatMessage(Ex.ADDERPROC_GAIN, 1, (float)m_gainB);
                }
            }
        }

        public double GainC
        {
            set
            {
                lock (m_lock)
                {
                    m_gainC = value;
                    SendIntFloatMessage(Ex.ADDERPROC_GAIN, 2, (float)m_gainC);
                }
            }
        }

        /// <summary>
        /// The checks run left to right and stop at the first one that fails, because &amp;&amp;
        /// short-circuits.
        /// </summary>
        public override bool Check(Connection connection)
        {
            return
                CheckSIntIntInt(connection, Ex.ADDERPROC_IN_ROUTE_CHK, "adder input route", 0, 0, m_routeA) &&
                CheckSIntIntInt(connection, Ex.ADDERPROC_IN_ROUTE_CHK, "adder input route B", 1, 1, m_routeB) &&
                CheckSIntIntFloat(connection, Ex.ADDERPROC_GAIN_CHK, "adder gain", 0, 0, (float)m_gainA) &&
                CheckSIntIntFloat(connection, Ex.ADDERPROC_GAIN_CHK, "adder gain B", 1, 1, (float)m_gainB) &&
                CheckSIntIntFloat(connection, Ex.ADDERPROC_GAIN_CHK, "adder gain C", 2, 2, (float)m_gainC);
        }
    }
}
