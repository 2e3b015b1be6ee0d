/*
 * An abstract memory writer where derived types supply only the single-word write; the array and
 * string writes return false.
 */
using System;

namespace IODevice.Memory
{
	internal abstract class EmptyMemoryWriter: PRIRORA.IODevice.Memory.IWritesMemory
	{
		public abstract bool WriteMemory(uint address, ushort theInt);

		protected EmptyMemoryWriter()
		{
		}

		public bool WriteMemory(uint address, ushort[] data)
		{
			return false;
		}

		public bool WriteStringToMemory(uint address, string theString, ushort maxWords, PRIRORA.IODevice.StringWriteStyles styles)
		{
			return false;
		}
	}
}
