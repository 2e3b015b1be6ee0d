/*
 * Abstract bases that implement the memory reader and memory context interfaces with inert
 * defaults, so derived types supply only the core members. The reader's bulk read returns an empty
 * array, and its string conversions return an empty string or false with a null result. The
 * context leaves sizes, controller and daisy chain element abstract and throws
 * NotSupportedException for Trace and TextEncoding.
 */
using System;
using System.Text;
using PRIRORA.Severity;

namespace IODevice.Memory
{
	internal abstract class EmptyMemoryReader: PRIRORA.IODevice.Memory.IReadsMemory
	{
		public abstract ushort ReadMemory(uint address);
		public abstract ushort ReadId(uint address);

		protected EmptyMemoryReader()
		{
		}

		public bool ConvertStringToWords(string theString, ushort maxWords, PRIRORA.IODevice.StringWriteStyles styles, out ushort[] result)
		{
			result = null;
			return false;
		}

		public string ConvertWordsToString(ushort[] words)
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns zero words whatever length is asked for, so callers see an empty read rather
		/// than an exception.
		/// </summary>
		public ushort[] ReadMemory(uint address, uint length)
		{
			return new ushort[0];
		}

		public string ReadMemoryAsString(uint address, uint maxWords)
		{
			return string.Empty;
		}


	}

	internal abstract class EmptyMemoryContext: PRIRORA.IODevice.Memory.IMemoryContext
	{
		public abstract uint BlockSize { get; }
		public abstract uint BlockOffset { get; }
		public abstract PRIRORA.IODevice.Memory.MemoryController MemoryController { get; }
		public abstract PRIRORA.IODevice.IDaisyChainable DaisyChainElement { get; }

		protected EmptyMemoryContext()
		{
		}

		public SeverityTraceSource Trace
		{
			get { throw new NotSupportedException(); }
		}

		public Encoding TextEncoding
		{
			get { throw new NotSupportedException(); }
		}
	}
}
