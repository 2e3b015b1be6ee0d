/*
 * Sets up the four-tap delay by handing MultiTapDelayProcess a tap count of 4, its start slot,
 * base code 5400 and twelve code pairs.
 */
namespace PRIRORA.AudioEngineLib
{
    public class Multi4TapDelayProcess : MultiTapDelayProcess
    {
        /// <summary>
        /// Each pair puts an odd code before the even code one below it, stepping by 2 from
        /// 5403/5402 to 5425/5424.
        /// </summary>
        public Multi4TapDelayProcess(ISendsToConnections connections, int delayNum)
            : base(connections, delayNum, 4, FixedRoutes.MULTI_4_TAP_DELAY_START_SLOT,
                    5400,
                    new GetSetMessageCodes(5403, 5402),
                    new GetSetMessageCodes(5405, 5404),
                    new GetSetMessageCodes(5407, 5406),
                    new GetSetMessageCodes(5409, 5408),
                    new GetSetMessageCodes(5411, 5410),
                    new GetSetMessageCodes(5413, 5412),
                    new GetSetMessageCodes(5415, 5414),
                    new GetSetMessageCodes(5417, 5416),
                    new GetSetMessageCodes(5419, 5418),
                    new GetSetMessageCodes(5421, 5420),
                    new GetSetMessageCodes(5423, 5422),
                    new GetSetMessageCodes(5425, 5424))
        {
        }
    }
}
