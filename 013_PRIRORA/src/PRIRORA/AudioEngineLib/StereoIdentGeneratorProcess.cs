/*
 * Holds the settings of one stereo ident generator block with a left and a right input route, and
 * sends each change under m_lock. Init sets defaults without sending them, ResendMessages packs
 * the whole state into one message, and Check compares the connection's replies with the stored
 * values.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public class StereoIdentGeneratorProcess : StereoProcessBlock, IInOutProcess
    {
        // The left and right legs, as indexes of the input routes.
        private const int Lhs = (int)LinkChannels.LEFT, Rhs = (int)LinkChannels.RIGHT;

        /// <summary>
        /// Leg values for the two format components; NoLeg is -1, which matches the value Init
        /// stores.
        /// </summary>
        public enum DspLeg
        {
            NoLeg = -1,
            Left = 0,
            Right
        }

        /// <summary>
        /// Message codes; Check reads the Reply codes and InputRoute back from the connection.
        /// </summary>
        static class StIdent
        {
            public const int ResendMessages = 7900;
            public const int Used = 7903;
            public const int InState = 7904;
            public const int InStateReply = 7905;
            public const int SetInputRoute = 7906;
            public const int InputRoute = 7907;
            public const int SetIdentType = 7908;
            public const int IdentTypeReply = 7909;
            public const int Gain = 7910;
            public const int GainReply = 7911;
            public const int Generate = 7912;
            public const int GenerateReply = 7913;
            public const int FormatComponentToDspLeg = 7914;
        }

        bool inState;
        StereoIdentType identType;
        float gain;
        bool generate;
        /// <summary>
        /// DspLeg value per component stored as an int, indexed by Lhs and Rhs.
        /// </summary>
        readonly int[] formatComponentToDspLeg = new int[2];

        public StereoIdentGeneratorProcess(ISendsToConnections connections, int blockNum)
            : base(connections, blockNum, StIdent.SetInputRoute, FixedRoutes.STEREO_IDENT_GENERATOR_START_SLOT)
        {
            Init();
        }

        /// <summary>
        /// Sealed because the constructor calls it. It sets both routes to silence and both legs to
        /// -1 without sending anything, and gain starts at 0.
        /// </summary>
        public sealed override void Init()
        {
            m_inputRoute[Lhs] = FixedRoutes.SILENCE;
            m_inputRoute[Rhs] = FixedRoutes.SILENCE;
            inState = false;
            gain = 0.0f;
            generate = false;
            identType = StereoIdentType.StereoLr;
            formatComponentToDspLeg[Lhs] = -1; // no leg
            formatComponentToDspLeg[Rhs] = -1; // no leg
        }

        /// <summary>
        /// The order is number, used, inState, left route, right route, ident type as int, gain,
        /// generate, left leg, right leg; the receiver must read the fields in this order.
        /// </summary>
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock(m_lock)
            {
                TxMessage message = TxMessage.Allocate(StIdent.ResendMessages);
                message.AddUInt((uint)Num);
                message.AddBool(m_used);
                message.AddBool(inState);
                message.AddUInt((uint)m_inputRoute[Lhs]);
                message.AddUInt((uint)m_inputRoute[Rhs]);
                message.AddInt((int) identType);
                message.AddFloat(gain);
                message.AddBool(generate);
                message.AddInt(formatComponentToDspLeg[Lhs]); // left leg
                message.AddInt(formatComponentToDspLeg[Rhs]); // right leg
                connectionsForResend.SendMessage(message);
            }
        }

        public bool InState
        {
            get
            {
                return inState;
            }
            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(StIdent.InState, inState);
                }
            }
        }

        public StereoIdentType IdentType
        {
            get
            {
                return identType;
            }
            set
            {
                lock (m_lock)
                {
                    identType = value;
                    // Sent as the enum's int value, and Check compares the reply as an int too.
                    SendIntMessage(StIdent.SetIdentType, (int) identType);
                }
            }
        }

        public float Gain
        {
            get
            {
                return gain;
            }
            set
            {
                lock (m_lock)
                {
                    gain = value;
                    SendFloatMessage(StIdent.Gain, gain);
                }
            }
        }

        public bool Generate
        {
            get
            {
                return generate;
            }
            set
            {
                lock (m_lock)
                {
                    generate = value;
                    SendBoolMessage(StIdent.Generate, generate);
                }
            }
        }

        /// <summary>
        /// Reads only the Lhs and Rhs entries of the argument, so any extra entries in a longer
        /// array are ignored, then sends both stored values together.
        /// </summary>
        public void SetFormatComponentToDspLeg(DspLeg[] formatComponentToDspLeg)
        {
            lock(m_lock)
            {
                this.formatComponentToDspLeg[Lhs] = (int)formatComponentToDspLeg[Lhs];
                this.formatComponentToDspLeg[Rhs] = (int)formatComponentToDspLeg[Rhs];
                SendIntArrayMessage(StIdent.FormatComponentToDspLeg, this.formatComponentToDspLeg);
            }
        }

        /// <summary>
        /// Each check runs even after a failure because it sits to the left of &amp;&amp;. The
        /// routes are checked one per leg, and the leg mapping is not checked.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool used = CheckBool(connection, StIdent.Used, "Stereo Ident Gen used", m_used);
            used = CheckBool(connection, StIdent.InStateReply, "Stereo Ident Gen inState", inState) && used;
            used = CheckSIntIntInt(connection, StIdent.InputRoute, "Stereo Ident Gen inputRoute[0] ", 0, 0, m_inputRoute[Lhs]) && used;
            used = CheckSIntIntInt(connection, StIdent.InputRoute, "Stereo Ident Gen inputRoute[1] ", 1, 1, m_inputRoute[Rhs]) && used;
            used = CheckInt(connection, StIdent.IdentTypeReply, "Stereo Ident Gen identType", (int) identType) && used;
            used = CheckFloat(connection, StIdent.GainReply, "Stereo Ident Gen gain", gain) && used;
            used = CheckBool(connection, StIdent.GenerateReply, "Stereo Ident Gen generate", generate) && used;
            return used;
        }
    }
}
