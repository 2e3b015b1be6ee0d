/*
 * Base for blocks with exactly one input and one output. The input number is ignored, the route is
 * stored under the block lock and sent with the subclass's route message code, and every output
 * number maps to the subclass's start slot plus the block number.
 */
namespace PRIRORA.AudioEngineLib
{
    public abstract class MonoProcessBlock : ProcessBlock
    {
        /// <summary>
        /// Protected so that a subclass's Init can reset it directly, with no route message sent.
        /// </summary>
        protected int m_inputRoute;

        private readonly int m_setInputRouteCode;
        private readonly int m_outputStartSlot;

        protected MonoProcessBlock(ISendsToConnections connections, int num, int setRouteMessageCode, int outputStartSlot)
            : base(connections, num)
        {
            m_setInputRouteCode = setRouteMessageCode;
            m_outputStartSlot = outputStartSlot;
        }

        public sealed override int NumOutputs => 1;

        public sealed override int NumInputs => 1;

        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                m_inputRoute = route;
                SendIntMessage(m_setInputRouteCode, m_inputRoute);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return m_inputRoute;
            }
        }

        public override int GetOutputSlot(int output)
        {
            return m_outputStartSlot + Num;
        }
    }
}
