/*
 * Builds serial-protocol messages that set one LED's brightness byte, main colour or alternate
 * colour, and queues each on the owning device. Every override allocates a message with its
 * command, appends the LED number as an unsigned short and then the payload, and ends the message
 * before queuing.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.NorsaRo
{
    public class BroadcastRgbLed : RgbLed
    {
        public BroadcastRgbLed(PriroraDevice tile, int num) : base(tile, num)
        {
        }

        protected override void SendLedValueToTile(byte ledValue)
        {
            var tempPckt = TxMessage.Allocate((byte) Commands.SetLed);
            // The cast keeps only the low 16 bits, so a number of 65536 would be sent as 0.
            tempPckt.AddUShort((ushort) (m_num));
            tempPckt.AddByte(ledValue);
            tempPckt.End();
            // The queue key comes from the command, so each command type gets its own key.
            m_tile.QueueForSend(GetMessageKey((byte) Commands.SetLed), tempPckt, false);
        }

        protected override void SendAltRgbToTile(Rgb rgbColour)
        {
            var tempPckt = TxMessage.Allocate((byte) Commands.SetAltRgb);
            tempPckt.AddUShort((ushort) (m_num));
            // The colour is packed into a single 16-bit value by GetBitValue.
            tempPckt.AddUShort(rgbColour.GetBitValue());
            tempPckt.End();
            m_tile.QueueForSend(GetMessageKey((byte) Commands.SetAltRgb), tempPckt, false);
        }

        protected override void SendMainRgbToTile(Rgb rgbColour)
        {
            var tempPckt = TxMessage.Allocate((byte) Commands.SetRgb);
            tempPckt.AddUShort((ushort) (m_num));
            tempPckt.AddUShort(rgbColour.GetBitValue());
            tempPckt.End();
            m_tile.QueueForSend(GetMessageKey((byte) Commands.SetRgb), tempPckt, false);
        }
    }
}
