/*
 * Mirrors the settings of one listen-mic compressor block on the DSP. Each setter stores its value
 * under the block lock and sends it with its own message code. ResendMessages sends the whole
 * state as one message 3100, and Check compares each stored value with what the connection
 * reports. The block has a user route and an external key route, and UseExternalKey selects which
 * of them feeds the sidechain. The DSP is told of that choice only through the route message for
 * input 1. Output 0 is the main slot and output 1 the sidechain slot, each offset by the block
 * number.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class ListenMicCompProcess : ProcessBlock, IInOutProcess, IFormattableProcess
    {
        /// <summary>
        /// Route set on input 0. It always feeds the main input, and it also feeds the sidechain
        /// while the external key is off.
        /// </summary>
        private int m_userRouteInputRoute;
        /// <summary>
        /// Route set on input 1. It reaches the DSP only while the external key is on.
        /// </summary>
        private int m_externalRouteInputRoute;
        private uint m_readGroup;
        private uint m_writeGroup;
        private bool m_inState;
        private bool m_eqIn;
        private float m_amount;
        private float m_makeUp;
        private float m_mix;
        /// <summary>
        /// Not sent by ResendMessages or checked by Check; only its effect on the sidechain route
        /// is.
        /// </summary>
        private bool m_useExternalKey;

        /// <summary>
        /// One code serves both route messages; the first int, 0 or 1, selects main or sidechain.
        /// </summary>
        private readonly int m_setInputRouteCode;
        private readonly int m_outputStartSlot;
        private readonly int m_scOutputStartSlot;

        public ListenMicCompProcess(ISendsToConnections connections, int lmcNum)
            : base(connections, lmcNum)
        {
            m_setInputRouteCode = 3110;
            m_outputStartSlot = FixedRoutes.LISTEN_MIC_COMP_START_SLOT;
            m_scOutputStartSlot = FixedRoutes.LISTEN_MIC_COMP_SC_START_SLOT;
            // Called from the constructor; it only resets fields and sends nothing.
            Init();
        }

        public override void Init()
        {
            m_userRouteInputRoute = FixedRoutes.SILENCE;
            m_externalRouteInputRoute = FixedRoutes.SILENCE;
            m_readGroup = (uint)Num; // default to read own values
            m_writeGroup = (uint)Num; // default to write own values
            m_inState = false;
            m_eqIn = false;
            m_amount = 0.0f;
            m_makeUp = 1.0f;
            m_mix = 1.0f;
            m_useExternalKey = false;
        }

        public override int NumOutputs => 2;

        public override int NumInputs => 2;

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                var txMessage = TxMessage.Allocate(3100, 128);
                txMessage.AddInt(Num);
                txMessage.AddBool(m_used);
                txMessage.AddUInt(m_readGroup);
                txMessage.AddUInt(m_writeGroup);
                // The main route is sent as stored, but the next field is the effective sidechain
                // route, not the raw external route.
                txMessage.AddInt(m_userRouteInputRoute);
                txMessage.AddInt(InputRoute);
                txMessage.AddBool(m_inState);
                txMessage.AddBool(m_eqIn);
                txMessage.AddFloat(m_amount);
                txMessage.AddFloat(m_makeUp);
                txMessage.AddFloat(m_mix);
                connectionsForResend.SendMessage(txMessage);
            }
        }

        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                // Input numbers other than 0 and 1 match no case and change nothing.
                switch (input)
                {
                    // Input 0 always updates the DSP's main route. The sidechain is resent only
                    // when it currently follows the user route.
                    case 0:
                        m_userRouteInputRoute = route;
                        SendIntIntMessage(m_setInputRouteCode, 0, m_userRouteInputRoute);

                        if (!m_useExternalKey)
                        {
                            RouteChanged();
                        }
                        break;
                    // Storing the external route sends nothing unless the external key is
                    // selected, because the DSP's sidechain route does not change otherwise.
                    case 1:
                        m_externalRouteInputRoute = route;

                        if (m_useExternalKey)
                        {
                            RouteChanged();
                        }
                        break;
                }
            }
        }

        public override int GetInputRoute(int input)
        {
            // Inputs other than 0 and 1 report silence.
            int route = FixedRoutes.SILENCE;
            lock (m_lock)
            {
                if (input == 0)
                {
                    route = m_userRouteInputRoute;
                }
                else if (input == 1)
                {
                    route = m_externalRouteInputRoute;
                }
            }
            return route;
        }

        public override int GetOutputSlot(int output)
        {
            // Example: block 2 gives LISTEN_MIC_COMP_START_SLOT + 2 for output 0, and
            // LISTEN_MIC_COMP_SC_START_SLOT + 2 for any other output number.
            return (output == 0 ? m_outputStartSlot : m_scOutputStartSlot) + Num;
        }

        private int InputRoute => m_useExternalKey ? m_externalRouteInputRoute : m_userRouteInputRoute;

        private void RouteChanged()
        {
            // Callers already holding the lock, such as SetInputRoute and UseExternalKey, can take
            // it again because the same thread re-enters a C# lock.
            lock (m_lock)
            {
                SendIntIntMessage(m_setInputRouteCode, 1, InputRoute);
            }
        }

        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(3108, m_inState);
                }
            }
        }

        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_readGroup = value;
                    SendUIntMessage(3104, m_readGroup);
                }
            }
        }

        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    m_writeGroup = value;
                    SendUIntMessage(3106, m_writeGroup);
                }
            }
        }

        public bool EqIn
        {
            set
            {
                lock (m_lock)
                {
                    m_eqIn = value;
                    SendBoolMessage(3118, m_eqIn);
                }
            }
        }

        public float Amount
        {
            set
            {
                lock (m_lock)
                {
                    m_amount = value;
                    SendFloatMessage(3114, m_amount);
                }
            }
        }

        public float MakeUp
        {
            set
            {
                lock (m_lock)
                {
                    m_makeUp = value;
                    SendFloatMessage(3116, m_makeUp);
                }
            }
        }

        public float Mix
        {
            set
            {
                lock (m_lock)
                {
                    m_mix = value;
                    SendFloatMessage(3112, m_mix);
                }
            }
        }

        public bool UseExternalKey
        {
            set
            {
                lock (m_lock)
                {
                    m_useExternalKey = value;
                    // The flag itself is not sent; the DSP only gets the route that results from
                    // it.
                    RouteChanged();
                }
            }
        }

        public override bool Check(Connection connection)
        {
            // Stops at the first mismatch. The sidechain entry checks the effective route, the
            // same value that RouteChanged and ResendMessages send.
            return CheckBool(connection, 3103, "LMC used", m_used)
                   && CheckUInt(connection, 3105, "LMC read group", m_readGroup)
                   && CheckUInt(connection, 3107, "LMC write group", m_writeGroup)
                   && CheckSIntIntInt(connection, 3111, "LMC main input route", 0, 0, m_userRouteInputRoute)
                   && CheckSIntIntInt(connection, 3111, "LMC sidechain input route", 1, 1, InputRoute)
                   && CheckBool(connection, 3109, "LMC inState", m_inState)
                   && CheckBool(connection, 3119, "LMC EQ In", m_eqIn)
                   && CheckFloat(connection, 3115, "LMC amount", m_amount)
                   && CheckFloat(connection, 3117, "LMC make up", m_makeUp)
                   && CheckFloat(connection, 3113, "LMC mix", m_mix);
        }
    }
}
