/*
 * Declares the 16-band EQ by passing 16 bands, its start slot, codes from 6400 and the label
 * "M-EQ16s" to the shared base, then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class MEq16Process : CrossfadingEqWithGainFxProcess
    {
        public MEq16Process(ISendsToConnections connections, int num)
            : base(connections, num, 16, FixedRoutes.M_EQ_16_START_SLOT,
                    6400,
                    6403,
                    6405,
                    6404,
                    6407,
                    6406,
                    6409,
                    6408,
                    "M-EQ16s")
        {
            Init();
        }
    }
}
