using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;

namespace WelveZo.Implementation
{
	internal class InstructionDecoder
	{
		private readonly System.Collections.Generic.Dictionary<DanteFacade.DeviceId, System.Collections.Generic.List<MultiPartMessage>> pendingParts = new System.Collections.Generic.Dictionary<DanteFacade.DeviceId, System.Collections.Generic.List<MultiPartMessage>>();

		private readonly object pendingPartsLock = new object();

		private InstructionDecoder()
		{
		}

		private static readonly System.Lazy<InstructionDecoder> instance = new System.Lazy<InstructionDecoder>(() => new InstructionDecoder());

		public static InstructionDecoder ExtractDrive => instance.Value;

		public PRIRORA.WelveZo.Implementation.Instruction DeployDeployment(DanteFacade.ConMon.RxMessage message, DanteFacade.ConMon.ChannelType channelType, DanteFacade.ConMon.ChannelDirection channelDirection)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(message != null);
			return RegisterAddin(message.Body.Payload, message.Head.SourceDeviceId, channelType, channelDirection);
		}

		private uint GetResultCodeWordCount(PRIRORA.WelveZo.Implementation.Operations.Operation operation)
		{
			if (!((operation as PRIRORA.WelveZo.Implementation.Operations.ParameterOperation)?.ContainsResultCode ?? false))
			{
				return 0u;
			}
			return 1u;
		}

		private PRIRORA.WelveZo.Implementation.ParameterData CreateParameterData(PRIRORA.WelveZo.Implementation.Streaming.ParameterDereferencer dereferencer, PRIRORA.WelveZo.ResultCode resultCode, object value)
		{
			if (dereferencer.ChannelNumber.HasValue)
			{
				return new PRIRORA.WelveZo.Implementation.ParameterChannelData(resultCode, dereferencer.ChannelNumber, value);
			}
			if (dereferencer.OwnershipDomain != null)
			{
				return new PRIRORA.WelveZo.Implementation.OwnershipDomainData(dereferencer.OwnershipDomain, resultCode, value);
			}
			return new PRIRORA.WelveZo.Implementation.ParameterData(resultCode, value);
		}

		private bool IsChecksumMismatch(System.IO.BinaryReader reader, uint wordCount, uint expectedChecksum)
		{
			uint[] array = new uint[wordCount];
			for (int i = 0; i < wordCount; i++)
			{
				array[i] = PRIRORA.UtilsLib.BinaryReaderHelpers.ReadUInt32BigEndian(reader);
			}
			reader.BaseStream.Seek(-(wordCount * 4), System.IO.SeekOrigin.Current);
			return ChecksumExtensions.ListDomain(array) != expectedChecksum;
		}

		private PRIRORA.WelveZo.Implementation.Instruction DecodeParameters(DanteFacade.DeviceId deviceId, PRIRORA.WelveZo.Implementation.CommsContract commsContract, PRIRORA.WelveZo.Implementation.Operations.Operation operation, params System.Collections.Generic.IEnumerable<byte>[] bodies)
		{
			System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(bodies, (System.Collections.Generic.IEnumerable<byte> body) => body)), false);
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memoryStream);
			PRIRORA.WelveZo.Implementation.Operations.Result result = (operation as PRIRORA.WelveZo.Implementation.Operations.ParameterOperation)?.DefaultResult ?? default(PRIRORA.WelveZo.Implementation.Operations.Result);
			System.Collections.Generic.Dictionary<PRIRORA.WelveZo.ParameterId, System.Collections.Generic.List<PRIRORA.WelveZo.Implementation.ParameterData>> dictionary = new System.Collections.Generic.Dictionary<PRIRORA.WelveZo.ParameterId, System.Collections.Generic.List<PRIRORA.WelveZo.Implementation.ParameterData>>();
			bool flag = false;
			while (memoryStream.Position < memoryStream.Length)
			{
				ParameterHeader parameterHeader = new ParameterHeader(binaryReader, commsContract.ProtocolVersion, operation, flag);
				if (parameterHeader.Size > DanteFacade.ConMon.MessagePayload.MaxStaticSizeBytes * 4 * 100)
				{
					return new PRIRORA.WelveZo.Implementation.Instruction(deviceId, new PRIRORA.WelveZo.Implementation.Operations.Arguments(PRIRORA.WelveZo.Implementation.Operations.Result.DataAssumedCorrupt));
				}
				bool flag2 = result == PRIRORA.WelveZo.Implementation.Operations.Result.Update && parameterHeader.ParameterId == 0;
				long num = memoryStream.Position + parameterHeader.Size * 4;
				if (!(!flag2 && flag) && IsChecksumMismatch(binaryReader, parameterHeader.Size, parameterHeader.Checksum))
				{
					return new PRIRORA.WelveZo.Implementation.Instruction(deviceId, new PRIRORA.WelveZo.Implementation.Operations.Arguments(PRIRORA.WelveZo.Implementation.Operations.Result.BadChecksum));
				}
				if (PRIRORA.WelveZo.ParameterIdHelpers.IsDefined(parameterHeader.ParameterId))
				{
					if (!dictionary.TryGetValue(parameterHeader.ParameterId, out List<PRIRORA.WelveZo.Implementation.ParameterData> value))
					{
						value = new System.Collections.Generic.List<PRIRORA.WelveZo.Implementation.ParameterData>();
						dictionary.Add(parameterHeader.ParameterId, value);
					}
					if (((operation as PRIRORA.WelveZo.Implementation.Operations.ParameterOperation)?.ContainsParameterData ?? true) && !flag2)
					{
						PRIRORA.WelveZo.Implementation.Streaming.TypeCodec typeCodec = TypeCodecRegistry.ExtractDrive.OpenSolution(parameterHeader.ParameterId);
						while (memoryStream.Position < num)
						{
							PRIRORA.WelveZo.ResultCode resultCode = parameterHeader.ResultCode;
							PRIRORA.WelveZo.Implementation.Streaming.ParameterDereferencer dereferencer = new PRIRORA.WelveZo.Implementation.Streaming.ParameterDereferencer(binaryReader, parameterHeader.ParameterId);
							object decodedValue = null;
							uint sizeRemaining = (uint)(num - memoryStream.Position) / 4 - GetResultCodeWordCount(operation);
							decodedValue = typeCodec.Decode(binaryReader, sizeRemaining);
							if ((operation as PRIRORA.WelveZo.Implementation.Operations.ParameterOperation)?.ContainsResultCode ?? false)
							{
								resultCode = (PRIRORA.WelveZo.ResultCode)PRIRORA.UtilsLib.BinaryReaderHelpers.ReadUInt32BigEndian(binaryReader);
							}
							value.Add(CreateParameterData(dereferencer, resultCode, decodedValue));
						}
					}
				}
				else
				{
					binaryReader.BaseStream.Seek(parameterHeader.Size * 4, System.IO.SeekOrigin.Current);
				}
				flag |= flag2;
			}
			return new PRIRORA.WelveZo.Implementation.Instruction(deviceId, new PRIRORA.WelveZo.Implementation.Operations.Arguments(result, dictionary.Select(pair => new PRIRORA.WelveZo.Implementation.ParameterStateCollection(pair.Key, pair.Value)))
			{
				CommsContract = commsContract
			});
		}

		public PRIRORA.WelveZo.Implementation.Instruction RegisterAddin(DanteFacade.ConMon.MessagePayload messagePayload, DanteFacade.DeviceId deviceId, DanteFacade.ConMon.ChannelType channelType, DanteFacade.ConMon.ChannelDirection channelDirection)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(messagePayload != null, "messagePayload is null");
			PRIRORA.UtilsLib.PriroraAssert.Assert(deviceId != null, "deviceId is null");
			System.IO.MemoryStream input = new System.IO.MemoryStream(messagePayload.Data, false);
			System.IO.BinaryReader input2 = new System.IO.BinaryReader(input);
			MessageHeader header = new MessageHeader(input2);
			if (!PRIRORA.WelveZo.Implementation.ProtocolVersioning.VersionIsComprehensible(header.ProtocolVersion))
			{
				return new PRIRORA.WelveZo.Implementation.Instruction(deviceId, new PRIRORA.WelveZo.Implementation.Operations.Arguments(PRIRORA.WelveZo.Implementation.Operations.Result.UnsupportedProtocolVersion));
			}
			PRIRORA.WelveZo.Implementation.Operations.OperationContainer.Instance.TryGetOperation(header.OpCode, out PRIRORA.WelveZo.Implementation.Operations.Operation result);
			PRIRORA.WelveZo.Implementation.CommsContract commsContract = new PRIRORA.WelveZo.Implementation.CommsContract(header.ProtocolVersion, header.DeviceContractVersion);
			System.Collections.Generic.IEnumerable<byte> bytes = messagePayload.Data.Skip((int)input.Position);
			PRIRORA.WelveZo.Implementation.Instruction result2 = null;
			if (header.MultiPartTotal == 0)
			{
				result2 = DecodeParameters(deviceId, commsContract, result, bytes);
			}
			else
			{
				lock (pendingPartsLock)
				{
					if (!pendingParts.TryGetValue(deviceId, out List<MultiPartMessage> value))
					{
						value = new System.Collections.Generic.List<MultiPartMessage>();
						pendingParts.Add(deviceId, value);
					}
					MultiPartMessage multiPart = value.FirstOrDefault(part => part.MultiPartId == header.MultiPartId);
					if (multiPart == null)
					{
						multiPart = new MultiPartMessage(header.MultiPartId, header.MultiPartTotal);
						value.Add(multiPart);
					}
					multiPart.ExtractDrive(header.MultiPartIndex, bytes);
					if (multiPart.ConnectDevice)
					{
						result2 = DecodeParameters(deviceId, commsContract, result, multiPart.Bodies);
						PRIRORA.UtilsLib.ListExtensions.Remove(value, (object)null, (MultiPartMessage part, object unused) => part.MultiPartId == header.MultiPartId);
						if (!value.Any())
						{
							pendingParts.Remove(deviceId);
						}
					}
				}
			}
			return result2;
		}
	}
}
