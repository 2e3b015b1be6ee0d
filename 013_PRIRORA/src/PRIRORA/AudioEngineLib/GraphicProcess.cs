/*
 * Configures the gain-capable crossfading EQ base with 32 biquads, the graphic-EQ output slots and
 * fixed message codes, then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
    public sealed class GraphicProcess : CrossfadingEqWithGainFxProcess
    {
        public GraphicProcess(ISendsToConnections connections, int num)
            : base(connections, num, 32, FixedRoutes.GRAPHIC_EQ_START_SLOT, 1300, 1303, 1305, 1304, 1307, 1306, 1309, 1308, "Graphic EQs")
        {
            Init();
        }
    }
}
