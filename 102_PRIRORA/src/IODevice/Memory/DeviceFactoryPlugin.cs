/*
 * An attribute that discards its string argument, plus an abstract memory block built with no
 * context at address 0 whose change handler returns 1.
 */
using System;

namespace IODevice.Memory
{
	class AssemblyInfoAttribute: Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
			
		}
	}

	internal abstract class EmptyBlockOfMemory: PRIRORA.IODevice.Memory.BlockOfMemory
	{
		protected EmptyBlockOfMemory()
			: base(null, 0)
		{
		}

			public override ushort HandleMemoryChanged(PRIRORA.IODevice.Memory.MemoryWindow memoryWindow, uint localAddress)
		{
			return 1;
		}

		public abstract override ushort MaxWords
		{
			get;
		}

	}
}
