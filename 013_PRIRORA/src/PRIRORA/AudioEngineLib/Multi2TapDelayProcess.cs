/*
 * Sets up the two-tap delay by handing MultiTapDelayProcess a tap count of 2, its start slot, base
 * code 5500 and twelve code pairs.
 */
namespace PRIRORA.AudioEngineLib
{
    public class Multi2TapDelayProcess : MultiTapDelayProcess
    {
        /// <summary>
        /// Each pair puts an odd code before the even code one below it, stepping by 2 from
        /// 5503/5502 to 5525/5524.
        /// </summary>
        public Multi2TapDelayProcess(ISendsToConnections connections, int delayNum)
            : base(connections, delayNum, 2, FixedRoutes.MULTI_2_TAP_DELAY_START_SLOT,
                5500,
                new GetSetMessageCodes(5503, 5502),
                new GetSetMessageCodes(5505, 5504),
                new GetSetMessageCodes(5507, 5506),
                new GetSetMessageCodes(5509, 5508),
                new GetSetMessageCodes(5511, 5510),
                new GetSetMessageCodes(5513, 5512),
                new GetSetMessageCodes(5515, 5514),
                new GetSetMessageCodes(5517, 5516),
                new GetSetMessageCodes(5519, 5518),
                new GetSetMessageCodes(5521, 5520),
                new GetSetMessageCodes(5523, 5522),
                new GetSetMessageCodes(5525, 5524))
        {
        }
    }
}
