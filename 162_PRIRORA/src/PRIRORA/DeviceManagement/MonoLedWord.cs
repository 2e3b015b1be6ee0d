/*
 * Caches the 16-bit LED word for one numbered output on a tile. Whenever the word changes or
 * Resend is called, it queues a message carrying the output number and the word.
 */
using PRIRORA.DeviceManagement.IO;
using PRIRORA.TempestSerialProtocol;


namespace PRIRORA.DeviceManagement
{
	public class MonoLedWord : TileOutput
	{
		#region Constants

		private const byte MonoLedWordMessageId = 22;

		#endregion

		#region Member Variables

		private ushort _word;

		#endregion

		#region Constructors

		public MonoLedWord(PriroraDevice tile, int num) : base(tile, num)
		{
			_word = 0;
		}

		#endregion

		#region Public Methods

		public ushort Word
		{
			get { return _word; }

			set
			{
				lock (m_lockObject)
				{
					// Writing an equal value sends nothing, so a repeated write causes no traffic;
					// use Resend to force a send.
					if (value != _word)
					{
						_word = value;
						SendWord();
					}
				}
			}
		}

		public override void Resend()
		{
			lock (m_lockObject)
			{
				SendWord();
			}
		}

		private void SendWord()
		{
			var smsg = TxMessage.Allocate(MonoLedWordMessageId);
			smsg.AddByte((byte) m_num);
			smsg.AddUShort(_word);
			smsg.End();
			m_tile.QueueForSend(GetMessageKey(MonoLedWordMessageId), smsg);
		}

		#endregion
	}
}
