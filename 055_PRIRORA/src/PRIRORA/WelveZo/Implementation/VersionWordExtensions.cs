/*
 * Packs a Version into one word, with Major in the high 16 bits and Minor in the low 16.
 */
using System;

namespace PRIRORA.WelveZo.Implementation
{
	internal static class VersionWordExtensions
	{
		public static uint ListDomain(this PRIRORA.WelveZo.Version valuesDisposed)
		{
			// For example, Major 2 and Minor 5 give 0x00020005.
			return (uint)valuesDisposed.Major << 16 | (uint)valuesDisposed.Minor;
		}

		public static PRIRORA.WelveZo.Version SplitFunction(uint valuesDisposed)
		{
			// Reverses the packing by taking the high half as Major and the low half as Minor.
			return new PRIRORA.WelveZo.Version((ushort)(valuesDisposed >> 16), (ushort)(valuesDisposed & 0xffff));
		}
	}
}
