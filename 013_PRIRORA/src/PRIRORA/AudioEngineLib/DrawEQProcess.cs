/*
 * Configures a crossfading EQ with output gain for draw EQs: 16 biquads, the draw EQ slot range,
 * and message codes 4300 to 4309.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class DrawEQProcess : CrossfadingEqWithGainFxProcess
    {
        public DrawEQProcess(ISendsToConnections connections, int drawEqNum)
            : base(connections, drawEqNum, 16, FixedRoutes.DRAW_EQ_START_SLOT, 4300, 4303, 4305, 4304, 4307, 4306, 4309, 4308, "Draw EQs")
        {
            Init();
        }
    }
}
