/*
 * An IOException subtype that only carries a message, so handlers catching IOException also catch
 * it.
 */
namespace PRIRORA.AudioEngineLib.UsbBlaster
{
	using System;

	[Serializable]
	sealed internal class CableException : System.IO.IOException
	{
		public CableException(string message) : base(message)
		{
		}
	}
}
