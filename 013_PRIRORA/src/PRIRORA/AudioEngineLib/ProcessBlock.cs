/*
 * Base class for numbered processing blocks that configure and verify the DSP side through
 * messages. Each Send helper allocates a TxMessage sized from its payload, writes the block number
 * m_num first and its arguments after it in parameter order, and sends it through m_connections
 * without waiting. Each Check helper sends a query to a given Connection holding m_num, plus si1
 * for the SInt variants, then waits for the reply. It reads the block number and values back in a
 * fixed order, returns the reply, and compares, writing a FAIL line to the console on mismatch.
 * Subclasses supply Init, ResendMessages, Check and the input and output counts.
 */
using System;

using AudioEngine;
using PRIRORA.DspIO;
using Options;
using PRIRORA.Utils;

using Sev = PRIRORA.Severity;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
	/// Proces block abstract class.
	/// </summary>
	public abstract class ProcessBlock
	{
		/// <summary>
		/// Static, so one trace source named ProcessBlock is shared by every block instance.
		/// </summary>
		protected static Sev.SeverityTraceSource s_trace = new Sev.SeverityTraceSource("ProcessBlock");

		/// <summary>
		/// Per-instance lock object available to subclasses; no method in this class takes it.
		/// </summary>
		protected object m_lock = new object();

		/// <summary>
		/// Destination of every Send helper. The Check helpers instead query the Connection passed
		/// to them.
		/// </summary>
		protected readonly ISendsToConnections m_connections;
		/// <summary>
		/// Block number. It is the first field of every outgoing message and the first value every
		/// Check helper expects back in a reply.
		/// </summary>
		protected readonly int m_num;
		/// <summary>
		/// Starts false and changes only through the Used setter.
		/// </summary>
		protected bool m_used;

		protected ProcessBlock(ISendsToConnections connections, int blockNum)
		{
			m_connections = connections;
			m_num = blockNum;
			m_used = false;
		}

		/// <summary>
		/// Initialization of the function blocks.
		/// </summary>
		public abstract void Init();

		public abstract int NumOutputs { get; }
		public abstract int NumInputs { get; }

		/// <summary>
		/// The base version always throws, so a subclass that reports outputs must override it.
		/// </summary>
		public virtual int GetOutputSlot(int output)
		{
			throw new NotImplementedException("Call to base class ProcessBlock.GetOutputSlot is invalid - it must be overriden or never called (e.g. if NumOutputs=0)");
		}

		/// <summary>
		/// Both route accessors throw here, so a subclass with inputs must override the pair.
		/// </summary>
		public virtual void SetInputRoute(int input, int route)
		{
			throw new NotImplementedException("ProcessBlock.SetInputRoute must be overridden");
		}
		public virtual int GetInputRoute(int input)
		{
			throw new NotImplementedException("ProcessBlock.GetInputRoute must be overridden");
		}

		/// <summary>
		/// Resending all init messages.
		/// </summary>
		public abstract void ResendMessages(ISendsToConnections connectionsForResend);

		public int Num
		{
			get { return m_num; }
		}

		public bool Used
		{
			get { return m_used; }
			set { m_used = value; }
		}

		/// <summary>
		/// Absolute tolerance shared by every float and double check. An expected 0.5 accepts a
		/// reply of 0.500004 (difference 4e-6) but rejects 0.50002 (difference 2e-5).
		/// </summary>
		private const double FloatTolerance = 0.00001;
		/// <summary>
		/// Check connection of messages
		/// </summary>
		/// <param name="connection">connection</param>
		/// <returns>true, if test has been successful</returns>
		public abstract bool Check(Connection connection);

		#region Funcitons for sending messages
		/// <summary>
		/// Sends a message whose only payload is the block number. Like every Send helper it uses
		/// SendMessage and does not wait for a reply.
		/// </summary>
		protected void SendMessage(int messageCode)
		{
			// Capacity is BaseMessageSize alone; the other Send helpers add on top of it the byte
			// size of each argument they append.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)TxMessage.BaseMessageSize);

			msg.AddInt(m_num);

			m_connections.SendMessage(msg, false);
		}

		protected void SendBoolMessage(int messageCode, bool b1)
		{
			// One extra byte of capacity is reserved for the bool written after the block number.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)TxMessage.BaseMessageSize + 1);

			msg.AddInt(m_num);
			msg.AddBool(b1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntBoolMessage(int messageCode, int i1, bool b1)
		{
			// Layout is block number, i1, then b1; capacity adds 4 bytes for i1 and 1 for b1.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)TxMessage.BaseMessageSize + sizeof(Int32) + 1);

			msg.AddInt(m_num);
			msg.AddInt(i1);
			msg.AddBool(b1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntMessage(int messageCode, int i1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)TxMessage.BaseMessageSize + sizeof(Int32));

			msg.AddInt(m_num);
			msg.AddInt(i1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntArrayMessage(int messageCode, Int32[] array)
		{
			// Capacity grows with the array: four ints add 16 bytes to BaseMessageSize, and an
			// empty array sends only the block number. A null array throws at array.Length before
			// anything is allocated.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + array.Length * sizeof(Int32)));

			msg.AddInt(m_num);
			// No element count is written, so the receiver has to know how many ints follow the
			// block number.
			foreach (Int32 item in array)
			{
				msg.AddInt(item);
			}

			m_connections.SendMessage(msg, false);
		}

		protected void SendUIntMessage(int messageCode, UInt32 u1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)TxMessage.BaseMessageSize + sizeof(UInt32));

			msg.AddInt(m_num);
			msg.AddUInt(u1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendUIntUIntFloatMessage(int messageCode, UInt32 u1, UInt32 u2, float f)
		{
			// Two uints and a float add 2*4 + 4 = 12 bytes, written in parameter order after the
			// block number.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + 2 * sizeof(UInt32) + sizeof(float)));

			msg.AddInt(m_num);
			msg.AddUInt(u1);
			msg.AddUInt(u2);
			msg.AddFloat(f);

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntUIntMessage(int messageCode, int i1, UInt32 u2)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + sizeof(Int32) + sizeof(UInt32)));

			msg.AddInt(m_num);
			msg.AddInt(i1);
			msg.AddUInt(u2);

			m_connections.SendMessage(msg, false);
		}

		/// <summary>
		/// Same layout as SendIntArrayMessage, with each element written as an unsigned int.
		/// </summary>
		protected void SendUIntArrayMessage(int messageCode, UInt32[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + array.Length * sizeof(UInt32)));

			msg.AddInt(m_num);
			foreach (UInt32 item in array)
			{
				msg.AddUInt(item);
			}

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntIntMessage(int messageCode, int i1, int i2)
		{
			// The two ints follow the block number in parameter order, adding 8 bytes of capacity.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + 2 * sizeof(Int32)));

			msg.AddInt(m_num);
			msg.AddInt(i1);
			msg.AddInt(i2);

			m_connections.SendMessage(msg, false);
		}

		protected void SendFloatMessage(int messageCode, float f1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + sizeof(float)));

			msg.AddInt(m_num);
			msg.AddFloat(f1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendFloatArrayMessage(int messageCode, float[] array)
		{
			// Each float adds 4 bytes, so three floats give BaseMessageSize + 12; as with the int
			// array, no count is written.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + array.Length * sizeof(float)));

			msg.AddInt(m_num);
			foreach (float item in array)
			{
				msg.AddFloat(item);
			}

			m_connections.SendMessage(msg, false);
		}

		protected void SendDoubleMessage(int messageCode, double d1)
		{
			// A double adds 8 bytes of capacity.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + sizeof(double)));

			msg.AddInt(m_num);
			msg.AddDouble(d1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendDoubleArrayMessage(int messageCode, double[] array)
		{
			// Each element adds 8 bytes, so two doubles give BaseMessageSize + 16.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + array.Length * sizeof(double)));

			msg.AddInt(m_num);
			foreach (double item in array)
			{
				msg.AddDouble(item);
			}

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntFloatMessage(int messageCode, int i1, float f1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + sizeof(Int32) + sizeof(float)));

			msg.AddInt(m_num);
			msg.AddInt(i1);
			msg.AddFloat(f1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntFloatArrayMessage(int messageCode, int i1, float[] array)
		{
			// i1 comes before the floats and no count is written. With three floats the capacity
			// is BaseMessageSize + 4 + 12.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + sizeof(Int32) + array.Length * sizeof(float)));

			msg.AddInt(m_num);
			msg.AddInt(i1);
			foreach (float item in array)
			{
				msg.AddFloat(item);
			}

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntDoubleMessage(int messageCode, int i1, double d1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + sizeof(Int32) + sizeof(double)));

			msg.AddInt(m_num);
			msg.AddInt(i1);
			msg.AddDouble(d1);

			m_connections.SendMessage(msg, false);
		}

		protected void SendIntDoubleArrayMessage(int messageCode, int i1, double[] array)
		{
			// Double version of the layout above: i1, then 8 bytes per element, so two doubles
			// give BaseMessageSize + 4 + 16.
			TxMessage msg = TxMessage.Allocate(messageCode, (uint)(TxMessage.BaseMessageSize + sizeof(Int32) + array.Length * sizeof(double)));

			msg.AddInt(m_num);
			msg.AddInt(i1);
			foreach (double item in array)
			{
				msg.AddDouble(item);
			}

			m_connections.SendMessage(msg, false);
		}
		#endregion

		#region Functions for controlling messages
		/// <summary>
		/// Asks the DSP side for this block's bool and compares it with b1. The query carries only
		/// the block number; b1 never leaves this method. Returns false with no console output when
		/// no reply arrives, and false with a FAIL line when the echoed block number or the value
		/// differ.
		/// </summary>
		protected bool CheckBool(Connection connection, int messageCode, string errStr, bool b1)
		{
			// Check queries use a fixed capacity of 128 instead of one computed from the payload,
			// as the Send helpers do.
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			// A null reply ends the check as a plain false; nothing is read or logged.
			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			// Fields must be read in the order the reply carries them: block number first, then
			// the value.
			bool recB1 = receiveMessage.ReadBool();

			// The reply is handed back through RxMessage.Return right after its fields are read,
			// before the comparison, so it is released on both the pass and the fail path.
			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recB1 != b1))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", b1=" + b1 + ", recB1=" + recB1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads exactly array.Length bools after the block number, so the length of the expected
		/// array decides how much of the reply is consumed.
		/// </summary>
		protected bool CheckBoolArray(Connection connection, int messageCode, string errStr, bool[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);
			
			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recChannel = receiveMessage.ReadInt();
			// The received array is sized from the expected one so the two can be compared index
			// by index.
			bool[] recParams = new bool[array.Length];
			for (int i = 0; i < array.Length; i++)
				recParams[i] = receiveMessage.ReadBool();
			
			RxMessage.Return(receiveMessage);
			
			// Sprawdzamy zgodnoœæ wiadomoœci.
			bool comp = ((recChannel == m_num));
			// The loop also tests comp, so it stops at the first mismatch. A wrong block number
			// skips the element checks entirely.
			for (int i = 0; i < array.Length && comp; i++)
				comp &= (recParams[i] == array[i]);
			if (!comp)
			{
				Console.Write("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recChannel);
				// The log still prints every pair, including those after the first mismatch.
				// Expected {true,false} against received {true,true} prints i0=True, recI0=True,
				// i1=False, recI1=True.
				for (int i = 0; i < array.Length; i++)
					Console.Write(", i" + i + "=" + array[i] + ", recI" + i + "=" + recParams[i]);
				Console.Write("\n");
			}
			return comp;
		}
		/// <summary>
		/// si1 is written into the query after the block number, but the reply is not expected to
		/// echo it. The reply is matched on block number, i1 and b1, in that order.
		/// </summary>
		protected bool CheckSIntIntBool(Connection connection, int messageCode, string errStr, int si1, int i1, bool b1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num); msg.AddInt(si1);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			bool recB1 = receiveMessage.ReadBool();
			
			RxMessage.Return(receiveMessage);

			if ((recM_Num != m_num) || (recI1 != i1) || (recB1 != b1))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1 + ", b1=" + b1 + ", recB1=" + recB1);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only the block number is sent; i1 is the expected value, compared with the second int of
		/// the reply.
		/// </summary>
		protected bool CheckInt(Connection connection, int messageCode, string errStr, int i1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recI1 != i1))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same flow as CheckBoolArray with ints. With m_num 7 and expected {1,2}, a reply of 7
		/// then {1,3} passes the block-number test, fails at index 1 and returns false.
		/// </summary>
		protected bool CheckIntArray(Connection connection, int messageCode, string errStr, int[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);
			
			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recChannel = receiveMessage.ReadInt();
			// Exactly array.Length ints are read after the block number. An empty expected array
			// makes the result depend only on the block number.
			int[] recParams = new int[array.Length];
			for (int i = 0; i < array.Length; i++)
				recParams[i] = receiveMessage.ReadInt();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			bool comp = ((recChannel == m_num));
			for (int i = 0; i < array.Length && comp; i++)
				comp &= (recParams[i] == array[i]);
			if (!comp)
			{
				Console.Write("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recChannel);
				for (int i = 0; i < array.Length; i++)
					Console.Write(", i" + i + "=" + array[i] + ", recI" + i + "=" + recParams[i]);
				Console.Write("\n");
			}
			return comp;
		}

		/// <summary>
		/// Same as CheckIntArray, but the elements are read and compared as unsigned ints.
		/// </summary>
		protected bool CheckUIntArray(Connection connection, int messageCode, string errStr, UInt32[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);
			
			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recChannel = receiveMessage.ReadInt();
			UInt32[] recParams = new UInt32[array.Length];
			for (int i = 0; i < array.Length; i++)
				recParams[i] = receiveMessage.ReadUInt();
			
			RxMessage.Return(receiveMessage);
			
			// Sprawdzamy zgodnoœæ wiadomoœci.
			bool comp = ((recChannel == m_num));
			for (int i = 0; i < array.Length && comp; i++)
				comp &= (recParams[i] == array[i]);
			if (!comp)
			{
				Console.Write("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recChannel);
				for (int i = 0; i < array.Length; i++)
					Console.Write(", i" + i + "=" + array[i] + ", recI" + i + "=" + recParams[i]);
				Console.Write("\n");
			}
			return comp;
		}

		/// <summary>
		/// Unsigned version of CheckInt: the reply must be the block number followed by a uint
		/// equal to i1.
		/// </summary>
		protected bool CheckUInt(Connection connection, int messageCode, string errStr, UInt32 i1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;

			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			UInt32 recI1 = receiveMessage.ReadUInt();
			
			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recI1 != i1))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Both expected ints stay local. The query holds only the block number, and the reply must
		/// echo it followed by i1 and then i2.
		/// </summary>
		protected bool CheckIntInt(Connection connection, int messageCode, string errStr, int i1, int i2)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;

			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			int recI2 = receiveMessage.ReadInt();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recI1 != i1) || (recI2 != i2))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1 + ", i2=" + i2 + ", recI2=" + recI2);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Like CheckIntInt, except si1 is also written into the query after the block number; the
		/// reply layout is unchanged.
		/// </summary>
		protected bool CheckSIntIntInt(Connection connection, int messageCode, string errStr, int si1, int i1, int i2)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num); msg.AddInt(si1);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;

			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			int recI2 = receiveMessage.ReadInt();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recI1 != i1) || (recI2 != i2))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1 + ", i2=" + i2 + ", recI2=" + recI2);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The block number must match exactly, while the float may differ from f1 by up to
		/// FloatTolerance; expected 0.1 against a reply of 0.100005 passes.
		/// </summary>
		protected bool CheckFloat(Connection connection, int messageCode, string errStr, float f1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			// The difference recF1 - f1 is taken in float and then compared with the double
			// tolerance.
			float recF1 = receiveMessage.ReadFloat();
			
			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (System.Math.Abs(recF1 - f1) > FloatTolerance))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", f1=" + f1 + ", recF1=" + recF1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads array.Length floats after the block number and compares each with the absolute
		/// tolerance.
		/// </summary>
		protected bool CheckFloatArray(Connection connection, int messageCode, string errStr, float[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recChannel = receiveMessage.ReadInt();
			float[] recParams = new float[array.Length];
			for (int i = 0; i < array.Length; i++)
				recParams[i] = receiveMessage.ReadFloat();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			bool comp = ((recChannel == m_num));
			// Here each element must differ by strictly less than FloatTolerance, whereas the
			// single-value checks fail only on a larger difference.
			for (int i = 0; i < array.Length && comp; i++)
				comp &= System.Math.Abs(recParams[i] - array[i]) < FloatTolerance;
			if (!comp)
			{
				Console.Write("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recChannel);
				for (int i = 0; i < array.Length; i++)
					Console.Write(", f" + i + "=" + array[i] + ", recF" + i + "=" + recParams[i]);
				Console.Write("\n");
			}
			return comp;
		}

		/// <summary>
		/// Double counterpart of CheckFloat with the same absolute FloatTolerance, so differences
		/// below 1e-5 are not detected.
		/// </summary>
		protected bool CheckDouble(Connection connection, int messageCode, string errStr, double d1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;

			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			double recD1 = receiveMessage.ReadDouble();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (System.Math.Abs(recD1 - d1) > FloatTolerance))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", d1=" + d1 + ", recD1=" + recD1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Double version of CheckFloatArray: the reply is the block number followed by
		/// array.Length doubles.
		/// </summary>
		protected bool CheckDoubleArray(Connection connection, int messageCode, string errStr, double[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recChannel = receiveMessage.ReadInt();
			double[] recParams = new double[array.Length];
			for (int i = 0; i < array.Length; i++)
				recParams[i] = receiveMessage.ReadDouble();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			bool comp = ((recChannel == m_num));
			for (int i = 0; i < array.Length && comp; i++)
				comp &= System.Math.Abs(recParams[i] - array[i]) < FloatTolerance;
			if (!comp)
			{
				Console.Write("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recChannel);
				for (int i = 0; i < array.Length; i++)
					Console.Write(", d" + i + "=" + array[i] + ", recD" + i + "=" + recParams[i]);
				Console.Write("\n");
			}
			return comp;
		}

		/// <summary>
		/// The query holds only the block number. The reply must be the block number, an int
		/// exactly equal to i1, then a float within FloatTolerance of f1.
		/// </summary>
		protected bool CheckIntFloat(Connection connection, int messageCode, string errStr, int i1, float f1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;

			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			float recF1 = receiveMessage.ReadFloat();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recI1 != i1) || (System.Math.Abs(recF1 - f1) > FloatTolerance))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1 + ", f1=" + f1 + ", recF1=" + recF1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Adds si1 to the query after the block number; the reply layout and comparison are the
		/// same as in CheckIntFloat.
		/// </summary>
		protected bool CheckSIntIntFloat(Connection connection, int messageCode, string errStr, int si1, int i1, float f1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num); msg.AddInt(si1);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;

			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			float recF1 = receiveMessage.ReadFloat();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recI1 != i1) || (System.Math.Abs(recF1 - f1) > FloatTolerance))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1 + ", f1=" + f1 + ", recF1=" + recF1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The reply is the block number, i1, then array.Length floats. Both the block number and
		/// i1 must match before any element is compared.
		/// </summary>
		protected bool CheckSIntIntFloatArray(Connection connection, int messageCode, string errStr, int si1, int i1, float[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num); msg.AddInt(si1);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recChannel = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			float[] recParams = new float[array.Length];
			for (int i = 0; i < array.Length; i++)
				recParams[i] = receiveMessage.ReadFloat();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			bool comp = ((recChannel == m_num) && (recI1 == i1));
			// Elements are compared only while comp still holds, so a mismatched i1 skips them,
			// although the log below still prints every pair.
			for (int i = 0; i < array.Length && comp; i++)
				comp &= System.Math.Abs(recParams[i] - array[i]) < FloatTolerance;
			if (!comp)
			{
				Console.Write("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recChannel + ", i1 =" + i1 + ", recI1=" + recI1);
				for (int i = 0; i < array.Length; i++)
					Console.Write(", f" + i + "=" + array[i] + ", recF" + i + "=" + recParams[i]);
				Console.Write("\n");
			}
			return comp;
		}

		/// <summary>
		/// Double counterpart of CheckSIntIntFloat: si1 follows the block number in the query, and
		/// the reply's double is compared against FloatTolerance.
		/// </summary>
		protected bool CheckSIntIntDouble(Connection connection, int messageCode, string errStr, int si1, int i1, double d1)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num);
			msg.AddInt(si1);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;

			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recM_Num = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			double recD1 = receiveMessage.ReadDouble();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			if ((recM_Num != m_num) || (recI1 != i1) || (System.Math.Abs(recD1 - d1) > FloatTolerance))
			{
				Console.WriteLine("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recM_Num + ", i1=" + i1 + ", recI1=" + recI1 + ", f1=" + d1 + ", recF1=" + recD1);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Double version of CheckSIntIntFloatArray: it reads array.Length doubles after the block
		/// number and i1.
		/// </summary>
		protected bool CheckSIntIntDoubleArray(Connection connection, int messageCode, string errStr, int si1, int i1, double[] array)
		{
			TxMessage msg = TxMessage.Allocate(messageCode, 128);
			msg.AddInt(m_num); msg.AddInt(si1);

			RxMessage receiveMessage = connection.SendMessageWaitReply(msg, false);
			if (receiveMessage == null)
				return false;
			// Czytamy wiadomoœæ odbiorcz¹ wed³ug zdefiniowanej wczeœniej w ProccessBlocku reguu³y sk³adni.
			int recChannel = receiveMessage.ReadInt();
			int recI1 = receiveMessage.ReadInt();
			double[] recParams = new double[array.Length];
			for (int i = 0; i < array.Length; i++)
				recParams[i] = receiveMessage.ReadDouble();

			RxMessage.Return(receiveMessage);

			// Sprawdzamy zgodnoœæ wiadomoœci.
			bool comp = ((recChannel == m_num) && (recI1 == i1));
			// As in the float version, a mismatched block number or i1 leaves comp false, and the
			// elements are never compared.
			for (int i = 0; i < array.Length && comp; i++)
				comp &= System.Math.Abs(recParams[i] - array[i]) < FloatTolerance;
			if (!comp)
			{
				Console.Write("FAIL: check " + errStr + ": num=" + m_num + ", recNum=" + recChannel + ", i1 =" + i1 + ", recI1=" + recI1);
				for (int i = 0; i < array.Length; i++)
					Console.Write(", d" + i + "=" + array[i] + ", recD" + i + "=" + recParams[i]);
				Console.Write("\n");
			}
			return comp;
		}
		#endregion
	}
}
