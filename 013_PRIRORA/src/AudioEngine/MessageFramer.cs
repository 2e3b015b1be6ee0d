/*
 * Frames TxMessage payloads onto a TCP stream and parses received headers. A plain header is the
 * command code followed by the payload length. A push header puts -1 in the command slot and adds
 * a 12-byte extension (version, extension size, command, monitor count). All values are written in
 * BinaryWriter's little-endian order.
 */
namespace AudioEngine
{
	using System;
	using System.IO;
	using System.Net.Sockets;
	using PRIRORA.AudioEngineLib;

	internal static class MessageFramer
	{
		public const int captionSet = 0;
		public const int urlInitialized = -1;
		public const int generatorID = -1;
		public const int rootManager = 8;

		private const int PushHeaderSizeMin = 8;
		private const int PushHeaderSize = 12;
		private const int PushHeaderVersion = 2;

		/// <summary>
		/// Evaluates to 20: the larger of 8 and 8 + 12.
		/// </summary>
		public static readonly int optionsDisposed = Math.Max(rootManager, rootManager + PushHeaderSize);

		/// <summary>
		/// The writer has to be backed by buffer, because the header is sent from buffer up to the
		/// writer's position. Rewinding to 0 lets one buffer serve every call.
		/// </summary>
		public static void WriteMessage(TcpClient tcpClient, byte[] buffer, BinaryWriter writer, TxMessage txMessage)
		{
			writer.BaseStream.Position = 0;
			writer.Write((int) txMessage.CommandNum);
			writer.Write((int) txMessage.Length);
			tcpClient.GetStream().Write(buffer, 0, (int) writer.BaseStream.Position);
			tcpClient.GetStream().Write(txMessage.Buffer, 0, txMessage.Length);
		}

		public static void WritePushMessage(TcpClient tcpClient, byte[] buffer, BinaryWriter writer, TxMessage txMessage, uint monitorCount)
		{
			writer.BaseStream.Position = 0;
			writer.Write((int) -1);
			// The length covers the 12-byte extension plus the payload, so a 30-byte payload gives
			// 42.
			writer.Write((int) (PushHeaderSize + txMessage.Length));
			writer.Write((short) PushHeaderVersion);
			writer.Write((short) PushHeaderSize);
			writer.Write((int) txMessage.CommandNum);
			writer.Write((uint) monitorCount);
			tcpClient.GetStream().Write(buffer, 0, (int) writer.BaseStream.Position);
			tcpClient.GetStream().Write(txMessage.Buffer, 0, txMessage.Length);
		}

		/// <summary>
		/// For a positive first int, sets messageCode and returns 0. Otherwise returns that int,
		/// such as the -1 push marker, with messageCode null.
		/// </summary>
		public static int ReadHeader(RxMessage messageStream, out int chunkSize, out int? messageCode)
		{
			int commandCode = messageStream.ReadInt();
			chunkSize = messageStream.ReadInt();
			if (commandCode > 0)
			{
				messageCode = commandCode;
				commandCode = 0;
			}
			else
			{
				messageCode = null;
			}

			return commandCode;
		}

		/// <summary>
		/// Example: chunkSize 42 with version 2 and headerSize 12 reads 12 bytes, skips none and
		/// leaves 30. A version 1 header of size 12 reads 8 bytes and skips 4. If headerSize is
		/// below the bytes read or above chunkSize, it returns false with the out values already
		/// set.
		/// </summary>
		public static bool ReadPushHeader(RxMessage messageStream, int chunkSize, out int messageCode, out int remainingLength, out uint? timeOfMonitoring)
		{
			bool result = false;
			timeOfMonitoring = null;

			if (chunkSize >= PushHeaderSizeMin)
			{
				ushort headerVersion = messageStream.ReadUInt16();
				int headerSize = messageStream.ReadUInt16();
				messageCode = messageStream.ReadInt();
				int bytesRead = PushHeaderSizeMin;

				if (headerVersion >= PushHeaderVersion)
				{
					// push command, with monitoring load timing in attachment
					timeOfMonitoring = messageStream.ReadUInt();
					bytesRead += 4;
				}

				remainingLength = chunkSize - headerSize;

				if (remainingLength >= 0)
				{
					int bytesToSkip = headerSize - bytesRead;

					if (bytesToSkip >= 0)
					{
						if (bytesToSkip > 0)
						{
							messageStream.Skip(bytesToSkip);
						}

						result = true;
					}
				}
			}
			else
			{
				// Below 8 bytes, nothing is read from the stream.
				messageCode = 0;
				remainingLength = 0;
			}

			return result;
		}
	}
}
