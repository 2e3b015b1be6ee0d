/*
 * Connects the fader backstop PFL interface for one fader to a BroadcastTile. The enable flag is
 * sent through SetGpi1Status and the notch position through SetGpi2Status, each keyed by the fader
 * index.
 */
using PRIRORA.DeviceManagement.IO.Faders;

namespace USBTiles.Broadcast
{
    class FaderBackstopPflControl : IControlsFaderBackstopPfl
    {
        private readonly BroadcastTile m_surface;
        private readonly int m_faderIndex;

        public FaderBackstopPflControl(BroadcastTile surface, int faderIndex)
        {
            this.m_surface = surface;
            this.m_faderIndex = faderIndex;
        }

        public void SetFaderBackstopPflEnable(bool enable)
        {
            // The byte cast keeps only the low eight bits of the fader index.
            m_surface.SetGpi1Status((byte)m_faderIndex, enable);
        }

        public void SetFaderBackstopPflNotchPosition(int position)
        {
            // The ushort cast keeps only the low sixteen bits of the position.
            m_surface.SetGpi2Status((byte)m_faderIndex, (ushort)position);
        }
    }
}
