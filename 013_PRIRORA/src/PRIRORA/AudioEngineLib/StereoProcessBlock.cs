/*
 * Base for two-in, two-out blocks. It keeps a route per input, sends each route change with its
 * input index under the code given at construction, and numbers outputs in consecutive pairs from
 * a start slot.
 */
namespace PRIRORA.AudioEngineLib
{
    public abstract class StereoProcessBlock : ProcessBlock
    {
        readonly int m_setRouteMessageCode;
        readonly int m_outputStartSlot;

        protected int[] m_inputRoute = new int[2];

        protected StereoProcessBlock(ISendsToConnections connections, int num, int setRouteMessageCode, int outputStartSlot)
            : base(connections, num)
        {
            m_setRouteMessageCode = setRouteMessageCode;
            m_outputStartSlot = outputStartSlot;
        }

        public sealed override int NumOutputs { get { return 2; } }

        public sealed override int NumInputs { get { return 2; } }

        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                // input must be 0 or 1; other values throw from the array.
                m_inputRoute[input] = route;
                SendIntIntMessage(m_setRouteMessageCode, input, m_inputRoute[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            int inputRoute;
            lock (m_lock)
                inputRoute = m_inputRoute[input];
            return inputRoute;
        }

        public override int GetOutputSlot(int output)
        {
            // Two slots per instance: with start slot S, block 3's output 1 is S + 2×3 + 1 = S +
            // 7.
            return m_outputStartSlot + NumOutputs * Num + output;
        }
    }
}
