/*
 * Declares the 8-band EQ by passing 8 bands, its start slot, codes from 6300 and the label
 * "M-EQ8s" to the shared base, then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class MEq8Process : CrossfadingEqWithGainFxProcess
    {
        public MEq8Process(ISendsToConnections connections, int num)
            : base(connections, num, 8, FixedRoutes.M_EQ_8_START_SLOT,
                    6300,
                    6303,
                    6305,
                    6304,
                    6307,
                    6306,
                    6309,
                    6308,
                    "M-EQ8s")
        {
            Init();
        }
    }
}
