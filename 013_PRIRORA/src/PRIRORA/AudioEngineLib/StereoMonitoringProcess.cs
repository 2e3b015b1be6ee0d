/*
 * Holds the two input routes of one stereo monitoring block. The base holds the in-state, invert,
 * mono and left-right reverse settings and is built with this block's message codes.
 * ResendMessages sends everything as one message 6700, with numbers cast to uint. Check compares
 * each value with what the connection reports and stops at the first mismatch.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public sealed class StereoMonitoringProcess : FormatMonitoringProcess
    {
        /// <summary>
        /// Index 0 is the left input and index 1 the right, as named in Check.
        /// </summary>
        private readonly int[] m_inputRoute = new int[2];

        public StereoMonitoringProcess(ISendsToConnections connections, int num)
            : base(connections, num, 6704, 6708, 6710, 6712, 6714, 6716)
        {
            Init();
        }

        public override void Init()
        {
            // Base settings are reset first, then both routes go to silence; nothing is sent.
            base.Init();
            m_inputRoute[0] = FixedRoutes.SILENCE;
            m_inputRoute[1] = FixedRoutes.SILENCE;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                var txMessage = TxMessage.Allocate(6700, 128);
                txMessage.AddUInt((uint)Num);
                txMessage.AddBool(m_used);
                txMessage.AddBool(InState);
                txMessage.AddUInt((uint)m_inputRoute[0]);
                txMessage.AddUInt((uint)m_inputRoute[1]);
                txMessage.AddBool(InvertLeft);
                txMessage.AddBool(MonoState);
                txMessage.AddUInt((uint)MonoFrom);
                txMessage.AddUInt((uint)MonoTo);
                txMessage.AddBool(LeftRightReverse);
                connectionsForResend.SendMessage(txMessage);
            }
        }

        public override int NumOutputs => 2;

        public override int NumInputs => 2;

        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                // Only inputs 0 and 1 exist. Any other index throws IndexOutOfRangeException
                // before a message is sent.
                m_inputRoute[input] = route;
                // The input index goes with the route, so one code serves both channels.
                SendIntIntMessage(6706, input, m_inputRoute[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return m_inputRoute[input];
            }
        }

        public override int GetOutputSlot(int output)
        {
            // Example: block 3, output 1 gives STEREO_MONITOR_START_SLOT + 2 * 3 + 1, the start
            // plus 7, so each block owns two adjacent slots.
            return FixedRoutes.STEREO_MONITOR_START_SLOT + NumOutputs * Num + output;
        }

        public override bool Check(Connection connection)
        {
            return CheckBool(connection, 6703, "Stereo Monitor used", m_used)
                && CheckBool(connection, 6705, "Stereo Monitor inState", InState)
                && CheckSIntIntInt(connection, 6707, "Stereo Monitor inputL", 0, 0, m_inputRoute[0])
                && CheckSIntIntInt(connection, 6707, "Stereo Monitor inputR", 1, 1, m_inputRoute[1])
                && CheckBool(connection, 6709, "Stereo Monitor invertLeft", InvertLeft)
                && CheckBool(connection, 6711, "Stereo Monitor monoState", MonoState)
                && CheckUInt(connection, 6713, "Stereo Monitor monoFrom", (uint)MonoFrom)
                && CheckUInt(connection, 6715, "Stereo Monitor monoTo", (uint)MonoTo)
                && CheckBool(connection, 6717, "Stereo Monitor leftRightReverse", LeftRightReverse);
        }
    }
}
