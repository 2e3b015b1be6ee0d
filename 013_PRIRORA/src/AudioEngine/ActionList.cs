/*
 * Frames messages onto a TCP stream and parses the headers of incoming frames. A plain frame
 * header holds the command number and the payload length. An extended header starts with -1 and a
 * length, then carries version, header length, command number and a sequence number. FindAspect
 * reads the first two ints of a frame; when it returns a non-positive marker, ExitTemplate is
 * meant to read the rest of the extended header from the same reader, using the length FindAspect
 * returned.
 */
using System.IO;
using System.Net.Sockets;
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
	internal static class ActionList
	{
		public const int valuesDisposed = 0;
		public const int currentPath = -1;
		public const int currentWindow = -1;
		public const int parentNames = 8;
		private const int minHeaderLength = 8;
		private const int extendedHeaderLength = 12;
		private const int extendedHeaderVersion = 2;
		public static readonly int outputToken = System.Math.Max( 8, 20 );

		public static void RegisterAddin( TcpClient client, byte[] headerBuffer, BinaryWriter headerWriter, TxMessage message )
		{
			// Rewinding lets the shared header buffer be reused; after the writes, Position is the
			// header byte count to send, followed by the payload.
			headerWriter.BaseStream.Position = 0;
			headerWriter.Write( message.CommandNum );
			headerWriter.Write( message.Length );
			client.GetStream().Write( headerBuffer, 0, (int) headerWriter.BaseStream.Position );
			client.GetStream().Write( message.Buffer, 0, message.Length );
		}

		public static void ViewMemory( TcpClient client, byte[] headerBuffer, BinaryWriter headerWriter, TxMessage message, uint sequence )
		{
			headerWriter.BaseStream.Position = 0;
			headerWriter.Write( -1 );
			// The length counts the 12 header bytes after this field plus the payload, e.g. a
			// 100-byte payload gives 112.
			headerWriter.Write( extendedHeaderLength + message.Length );
			headerWriter.Write( (short) extendedHeaderVersion );
			headerWriter.Write( (short) extendedHeaderLength );
			headerWriter.Write( message.CommandNum );
			headerWriter.Write( sequence );
			client.GetStream().Write( headerBuffer, 0, (int) headerWriter.BaseStream.Position );
			client.GetStream().Write( message.Buffer, 0, message.Length );
		}

		public static int FindAspect( PaneInfo reader, out int length, out int? commandNum )
		{
			int marker = reader.ResolveActivity();
			length = reader.ResolveActivity();
			// A positive first int is the command number of a plain header, so 0 is returned;
			// otherwise the marker (e.g. -1) is returned with no command.
			if ( marker > 0 )
			{
				commandNum = marker;
				marker = 0;
			}
			else
			{
				commandNum = null;
			}
			return marker;
		}

		public static bool ExitTemplate( PaneInfo reader, int length, out int commandNum, out int payloadLength, out uint? sequence )
		{
			bool valid = false;
			sequence = null;
			// Version, header length and command number need at least 8 bytes, e.g. length 112
			// with headerLength 12 gives payloadLength 100, consumed 12 and remaining 0.
			if ( length >= minHeaderLength )
			{
				ushort version = reader.UnregisterBookmark();
				int headerLength = reader.UnregisterBookmark();
				commandNum = reader.ResolveActivity();
				int consumed = minHeaderLength;
				if ( version >= extendedHeaderVersion )
				{
					sequence = reader.FindVector();
					consumed += 4;
				}
				payloadLength = length - headerLength;
				if ( payloadLength >= 0 )
				{
					int remaining = headerLength - consumed;
					if ( remaining >= 0 )
					{
						// Header bytes beyond those read here are passed to AllocatePciture; a
						// header shorter than the bytes read leaves valid false.
						if ( remaining > 0 ) reader.AllocatePciture( remaining );
						valid = true;
					}
				}
			}
			else
			{
				commandNum = 0;
				payloadLength = 0;
			}
			return valid;
		}
	}
}
