namespace PRIRORA.AudioEngineLib {
	using System.IO;

	/// <summary>
	/// Builds one command's payload in a fixed buffer; the header with code and length is written
	/// separately in MessageFramer.
	/// </summary>
	public class TxMessage {
		private const int DEFAULT_BUFFER_SIZE_BYTES = 128;

		/// <summary>
		/// Payload bytes every process block message starts with: the block number (an int).
		/// </summary>
		public const int BaseMessageSize = sizeof(int);

		/// <summary>
		/// Payload buffer size of the messages that carry a metered process's whole state.
		/// </summary>
		public const int METER_MSG_BODY_SIZE = 1024;
		private readonly byte[] messageBuffer;
		private readonly BinaryWriter writer;
		private int command;

		private TxMessage(int bufferSizeBytes) {
			messageBuffer = new byte[bufferSizeBytes];
			writer = new BinaryWriter(new MemoryStream(messageBuffer));
		}

		/// <summary>
		/// The buffer never grows; writing past payloadLength throws from the underlying
		/// MemoryStream.
		/// </summary>
		public static TxMessage Allocate(int code, int payloadLength = DEFAULT_BUFFER_SIZE_BYTES) {
			return new TxMessage(payloadLength) { CommandNum = code };
		}

		/// <summary>
		/// The same with the payload length given unsigned, as the process blocks compute it.
		/// </summary>
		public static TxMessage Allocate(int code, uint payloadLength) {
			return Allocate(code, (int) payloadLength);
		}

		public byte[] Buffer {
			get { return messageBuffer; }
		}

		public int CommandNum {
			get { return command; }
			private set { command = value; }
		}

		public int Length {
			// Only the bytes written so far are sent, not the whole buffer.
			get { return (int) writer.BaseStream.Position; } // 'used' length to be Sent rather than complete messageBuffer
		}

		public void AddBool(bool b) {
			// BinaryWriter writes a bool as one byte and numbers little-endian.
			writer.Write(b);
		}

		public void AddBoolArray(bool[] bools) {
			foreach (var b in bools) AddBool(b);
		}

		public void AddByte(byte b) {
			writer.Write(b);
		}

		public void AddInt(int i) {
			writer.Write(i);
		}

		public void AddIntArray(int[] ints) {
			foreach (var anInt in ints) AddInt(anInt);
		}

		public void AddUInt16(ushort ui) {
			writer.Write(ui);
		}

		public void AddMultipleUInt16(ushort[] uints) {
			foreach (var uint16 in uints) writer.Write(uint16);
		}

		public void AddUInt(uint ui) {
			writer.Write(ui);
		}

		public void AddUIntArray(uint[] uints) {
			foreach (var uInt in uints) AddUInt(uInt);
		}

		public void AddFloat(float f) {
			writer.Write(f);
		}

		public void AddFloatArray(float[] floats) {
			foreach (var f in floats) AddFloat(f);
		}

		public void AddDouble(double d) {
			writer.Write(d);
		}

		/// <summary>
		/// Each char is cut to its low byte, so only single-byte characters survive intact.
		/// </summary>
		public void AddString(string s) {
			foreach (var ch in s)
				writer.Write((byte) ch);

			writer.Write((byte) 0);		// NUL terminator
		}

		public void AddBytes(byte[] bytes) {
			writer.Write(bytes);
		}

		public void AddBytes(byte[] bytes, int startIndex, int length) {
			writer.Write(bytes, startIndex, length);
		}
	}
}
