namespace PRIRORA.DeviceManagement.IO.Faders
{
    using System.Globalization;
    using PRIRORA.TempestSerialProtocol;

    /// <summary>
    /// Logical class to control fader position via a transport.
    /// </summary>
    public class FaderPositionOutput : TileOutput
    {
        #region Members

        /// <summary>
        /// Message id of the fader position command.
        /// </summary>
        private const byte MsgFaderPosition = 30;

        /// <summary>
        /// Position of the fader last sent to the Tile.
        /// </summary>
        private int position;

        #endregion Members

        /// <summary>
        /// Initializes a new instance of the <see cref="FaderPositionOutput"/> class.
        /// </summary>
        /// <param name="tile">The tile.</param>
        /// <param name="num">The number.</param>
        public FaderPositionOutput(PriroraDevice tile, int num)
            : base(tile, num)
        {
            position = 0;
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public int Position
        {
            get { return position; }

            set
            {
                lock (m_lockObject)
                {
                    // Every assignment sends a message, even an unchanged value. The
                    // high-resolution maximum of 32767 fits the ushort field.
                    position = value;

                    TxMessage txMessage = TxMessage.Allocate(MsgFaderPosition);

                    txMessage.AddByte((byte)m_num);
                    txMessage.AddUShort((ushort)position);

                    txMessage.End();

                    // The key carries the output id. The key is built from a format string, so
                    // GetMessageKey must return a string containing a {0} placeholder.
                    string key = string.Format(CultureInfo.InvariantCulture, GetMessageKey(MsgFaderPosition), m_outputId);

                    m_tile.QueueForSend(key, txMessage, false);
                }
            }
        }

        /// <summary>
        /// Resends the position.
        /// </summary>
        public override void Resend()
        {
            lock (m_lockObject)
            {
                // Assigning to itself sends the last position again.
                Position = position;
            }
        }
    }
}
