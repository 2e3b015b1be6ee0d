/*
 * Declares the 24-band EQ by passing 24 bands, its start slot, codes from 6500 and the label
 * "M-EQ24s" to the shared base, then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class MEq24Process : CrossfadingEqWithGainFxProcess
    {
        public MEq24Process(ISendsToConnections connections, int num)
            : base(connections, num, 24, FixedRoutes.M_EQ_24_START_SLOT,
                    6500,
                    6503,
                    6505,
                    6504,
                    6507,
                    6506,
                    6509,
                    6508,
                    "M-EQ24s")
        {
            Init();
        }
    }
}
