/*
 * Defines the abstract transport a Prirora device is reached through: open and close, serial-style
 * line configuration, queued byte counts and raw buffer send and receive, each reporting success
 * as a bool. Immutable nested LineControl and FlowControl objects carry the settings given to
 * SetDataCharacteristics and SetFlowControl. Two instances count as the same device when their
 * Identifier strings match. This lets PriroraDeviceDetector keep devices in hash sets and spot
 * arrivals and removals between polls.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.ValdaRio
{
	public abstract class PriroraDeviceCommunication : IEquatable<PriroraDeviceCommunication>
	{
		/// <summary>
		/// The members carry explicit numbers, so casting to int gives 0, 1 or 2 even if they are
		/// reordered.
		/// </summary>
		public enum StopBits
		{
			One = 0x00000000,
			OneHalf = 0x00000001,
			Two = 0x00000002
		}

		public enum Parity
		{
			None = 0x00000000,
			Odd = 0x00000001,
			Even = 0x00000002,
			Mark = 0x00000003,
			Space = 0x00000004
		}

		public enum WordLength
		{
			Five = 0x00000000,
			Six = 0x00000001,
			Seven = 0x00000002,
			Eight = 0x00000003
		}

		/// <summary>
		/// Read-only after construction, so one instance can be handed to several devices and none
		/// of them can change it.
		/// </summary>
		public class LineControl
		{
			public StopBits StopBits { get { return stopBits; } }
			public Parity Parity { get { return parity; } }
			public WordLength WordLength { get { return wordLength; } }
			public LineControl(StopBits stopBits, Parity parity, WordLength wordLength)
			{
				this.stopBits = stopBits;
				this.parity = parity;
				this.wordLength = wordLength;
			}


			private readonly StopBits stopBits;
			private readonly Parity parity;
			private readonly WordLength wordLength;
		}

		public enum FlowControlType
		{
			None = 0x00000000,
			RtsCts = 0x00000001,
			DtrDsr = 0x00000002,
			XonXoff = 0x00000003
		}

		public class FlowControl
		{
			public FlowControlType FlowControlType { get { return flowControlType; } }
			public byte XOn { get { return xOn; } }
			public byte XOff { get { return xOff; } }
			public FlowControl(FlowControlType flowControlType, byte xOn, byte xOff)
			{
				this.flowControlType = flowControlType;
				this.xOn = xOn;
				this.xOff = xOff;
			}

			/// <summary>
			/// For FlowControl(XonXoff, 17, 19) this gives "Type : XonXoff, xOn = 17, xOff = 19".
			/// </summary>
			public override string ToString()
			{
				return $"Type : {FlowControlType}, xOn = {XOn}, xOff = {XOff}";
			}


			private readonly FlowControlType flowControlType;
			private readonly byte xOn;
			private readonly byte xOff;
		}

		public abstract string Identifier { get; }
		public abstract string Description { get; }

		public abstract bool IsOpen { get; }

		/// <summary>
		/// Null means the transport states no receive-buffer limit; a derived class overrides this
		/// to report one.
		/// </summary>
		public virtual uint? MaxRxBytesBufferSize { get { return null; } }

		/// <summary>
		/// Each read queries the transport again through GetNumRxBytes, so two reads in a row can
		/// differ.
		/// </summary>
		public uint NumRxBytes
		{
			get
			{
				uint numRxBytes;
				GetNumRxBytes(out numRxBytes);
				return numRxBytes;
			}
		}

		public uint NumTxBytes
		{
			get
			{
				uint numTxBytes;
				GetNumTxBytes(out numTxBytes);
				return numTxBytes;
			}
		}

		public abstract bool OpenDevice();
		public abstract bool CloseDevice();
		
		/// <summary>
		/// Equality rests on Identifier alone, so a new instance with the same Identifier equals
		/// one already stored. The detector's HashSet and List.Contains checks depend on this.
		/// </summary>
		public bool Equals(PriroraDeviceCommunication other)
		{
			if (other == null)
				return false;

			if (ReferenceEquals(this, other))
				return true;
			
			return Identifier == other.Identifier;
		}

		/// <summary>
		/// Unlike the typed overload, this one also requires identical runtime types. Two different
		/// subclasses with the same Identifier are therefore equal through one overload and unequal
		/// through the other.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			if (obj.GetType() != GetType())
				return false;

			return Equals((PriroraDeviceCommunication) obj);
		}

		/// <summary>
		/// Uses Identifier, as Equals does, so equal instances always hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return Identifier.GetHashCode();
		}

		public abstract bool SetBaudRate(uint baudRate);
		public abstract bool GetNumRxBytes(out uint numRxBytes);
		public abstract bool GetNumTxBytes(out uint numTxBytes);
		public abstract bool SendBuffer(byte[] buffer, uint numBytes, ref uint numBytesSent);
		public abstract bool ReadByteArray(byte[] readBuffer, uint numBytesToRead, ref uint numBytesRead);

		/// <summary>
		/// Byte counts are printed only while open, because reading them calls into the transport.
		/// </summary>
		public void Show(string preamble)
		{
			Console.WriteLine( preamble + GetDebugString("") );
			Console.WriteLine(preamble + "  Identifier " + Identifier);
			Console.WriteLine(preamble + "  Description " + Description);
			Console.WriteLine($"{preamble}  IsOpen {IsOpen}");
			if (IsOpen)
			{
				Console.WriteLine($"{preamble}  NumRxBytes {NumRxBytes}");
				Console.WriteLine($"{preamble}  NumTxBytes {NumTxBytes}");
			}
		}

		public override string ToString()
		{
			return "Identifier " + Identifier + ", Desc " + Description;	
		}

		public abstract string GetDebugString(string preamble);

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Read", Justification = "Kept original name as this code is common to other projects")]
		public abstract void ClearIOQueue();

		protected int m_defaultBaudRate;

		public abstract bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics);
		public abstract bool SetFlowControl(FlowControl defaultDeviceFlowControl);
		public abstract bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs);
		public abstract bool SetLatencyTimer(byte defaultLatencyMs);
		public abstract bool RegisterReceivedEvent(System.Threading.AutoResetEvent receivedDataEvent);
		public abstract bool Purge();
	}
}
