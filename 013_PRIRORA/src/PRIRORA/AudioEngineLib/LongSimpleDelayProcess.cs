/*
 * Fixes the long simple delay's settings: a 1 to 2500 ms delay range, its start slot, base message
 * code 1800 and eleven code pairs. SimpleDelayProcess does all the work.
 */
namespace PRIRORA.AudioEngineLib
{
    public class LongSimpleDelayProcess : SimpleDelayProcess
    {
        /// <summary>
        /// These bounds are public constants only; this class applies neither of them itself.
        /// </summary>
        public const float MinDelayTimeMs = 1f;
        public const float MaxDelayTimeMs = 2500f;

        /// <summary>
        /// Each pair lists an odd code followed by the even code one below it, running from
        /// 1803/1802 to 1823/1822.
        /// </summary>
        public LongSimpleDelayProcess(ISendsToConnections connections, int delayNum)
            : base(connections, delayNum, FixedRoutes.LONG_SIMPLE_DELAY_START_SLOT, 1800,
                new GetSetMessageCodes(1803, 1802),
                new GetSetMessageCodes(1805, 1804),
                new GetSetMessageCodes(1807, 1806),
                new GetSetMessageCodes(1809, 1808),
                new GetSetMessageCodes(1811, 1810),
                new GetSetMessageCodes(1813, 1812),
                new GetSetMessageCodes(1815, 1814),
                new GetSetMessageCodes(1817, 1816),
                new GetSetMessageCodes(1819, 1818),
                new GetSetMessageCodes(1821, 1820),
                new GetSetMessageCodes(1823, 1822))
        {
        }
    }
}
