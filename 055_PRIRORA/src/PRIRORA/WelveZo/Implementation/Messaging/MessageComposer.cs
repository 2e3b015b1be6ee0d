using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;
using DanteFacade.ConMon;

namespace PRIRORA.WelveZo.Implementation.Messaging
{
	/// <summary>
	/// Composes the PRIRORA vendor ConMon payloads that carry an operation and its arguments to a device; the
	/// inverse of the decoding that <see cref="MessageHandler"/> publishes. A payload is the message header
	/// (protocol version, device contract version, multi-part id/total/index, opcode) followed by one block a
	/// parameter: its header (id, size in words, checksum) and, for each state, the channel or ownership domain
	/// words, the value's words and, for operations that carry one, the result code. All words are big-endian.
	/// </summary>
	public sealed class MessageComposer
	{
		private MessageComposer()
		{
		}

		private static readonly Lazy<MessageComposer> lazy = new Lazy<MessageComposer>(() => new MessageComposer());

		public static MessageComposer Instance { get { return lazy.Value; } }

		/// <summary>
		/// Composes the messages carrying <typeparamref name="TOperation"/> and the arguments to the named device.
		/// </summary>
		/// <param name="arguments">The arguments; their comms contract sets the protocol and device contract versions.</param>
		/// <param name="description">Describes the messages in traces.</param>
		/// <param name="control">True for control messages, false for monitoring messages (they differ in their size limit).</param>
		/// <param name="deviceName">The device to address.</param>
		public IEnumerable<TxMessage> ComposeMessages<TOperation>(Arguments arguments, string description, bool control, string deviceName) where TOperation : Operation
		{
			Operation operation;
			if (!OperationContainer.Instance.TryGetOperation(typeof(TOperation), out operation))
			{
				throw new ArgumentException("Unknown operation " + typeof(TOperation));
			}

			return ComposeMessagePayloads(operation, arguments, control)
				.Select(payload => new TxMessage(deviceName, Constants.PriroraVendorId, payload, description))
				.ToArray();
		}

		/// <summary>
		/// Composes the payloads carrying the operation and the arguments. Parameters that do not fit in one
		/// payload go on in the next; an operation that supports multi-part messaging instead splits its body
		/// into parts that the receiver joins.
		/// </summary>
		public IEnumerable<MessagePayload> ComposeMessagePayloads(Operation operation, Arguments arguments, bool control)
		{
			PriroraAssert.Assert(operation != null);
			PriroraAssert.Assert(arguments != null);
			PriroraAssert.Assert(arguments.CommsContract != null, "arguments.CommsContract != null");

			var contract = arguments.CommsContract;
			var hasDeviceContract = ProtocolVersioning.VersionHasDeviceContractVersioning(contract.ProtocolVersion);
			var headerWords = new global::WelveZo.Implementation.MessageHeader(contract.ProtocolVersion, contract.DeviceContractVersion, operation.OpCode, hasDeviceContract).ResolveDevice;
			var maxBytes = control ? MessagePayload.MaxControlSizeBytes : MessagePayload.MaxMonitoringSizeBytes;
			var capacityWords = (int)(maxBytes / 4 - headerWords);

			var blocks = (arguments.ParameterStates ?? new ParameterStateCollection[0])
				.SelectMany(states => ComposeParameterBlocks(operation, contract, states, operation.SupportsMultiPartMessaging ? int.MaxValue : capacityWords))
				.ToList();

			var payloads = new List<MessagePayload>();
			if (operation.SupportsMultiPartMessaging)
			{
				var body = blocks.SelectMany(block => block).ToArray();
				if (body.Length <= capacityWords)
				{
					payloads.Add(ComposePayload(operation, contract, hasDeviceContract, 0, 0, 0, body));
				}
				else
				{
					var multiPartId = Operation.GetNewMultiPartMessageId();
					var total = (uint)((body.Length + capacityWords - 1) / capacityWords);
					for (var index = 0u; index < total; index++)
					{
						var part = body.Skip((int)index * capacityWords).Take(capacityWords);
						payloads.Add(ComposePayload(operation, contract, hasDeviceContract, multiPartId, total, index, part));
					}
				}
				return payloads;
			}

			// Whole parameter blocks are packed in order; a payload is closed when the next block does not fit.
			var words = new List<uint>();
			foreach (var block in blocks)
			{
				if (words.Count > 0 && words.Count + block.Length > capacityWords)
				{
					payloads.Add(ComposePayload(operation, contract, hasDeviceContract, 0, 0, 0, words));
					words = new List<uint>();
				}
				words.AddRange(block);
			}
			if (words.Count > 0 || payloads.Count == 0)
			{
				payloads.Add(ComposePayload(operation, contract, hasDeviceContract, 0, 0, 0, words));
			}
			return payloads;
		}

		/// <summary>
		/// One block for the parameter, or several when its states do not fit in the capacity. A parameter with
		/// no states, or an operation that carries no parameter data (a request), gives one empty block.
		/// </summary>
		private static IEnumerable<uint[]> ComposeParameterBlocks(Operation operation, CommsContract contract, ParameterStateCollection states, int capacityWords)
		{
			var parameterOperation = operation as ParameterOperation;
			var containsData = parameterOperation?.ContainsParameterData ?? true;
			var containsResultCode = parameterOperation?.ContainsResultCode ?? false;
			var legacy = ProtocolVersioning.VersionHasLegacyParameterVersioning(contract.ProtocolVersion);
			var parameterHeaderWords = 3 + (legacy ? 1 : 0) + (containsResultCode ? 1 : 0);

			var stateWords = containsData
				? states.States.Select(state => ComposeStateWords(states.ParameterId, state, containsResultCode)).ToArray()
				: new uint[0][];

			var data = new List<uint>();
			foreach (var words in stateWords)
			{
				if (data.Count > 0 && parameterHeaderWords + data.Count + words.Length > capacityWords)
				{
					yield return ComposeParameterBlock(states.ParameterId, data, legacy, containsResultCode);
					data = new List<uint>();
				}
				data.AddRange(words);
			}
			if (data.Count > 0 || stateWords.Length == 0)
			{
				yield return ComposeParameterBlock(states.ParameterId, data, legacy, containsResultCode);
			}
		}

		/// <summary>
		/// The parameter header followed by its data; the checksum covers the data words.
		/// </summary>
		private static uint[] ComposeParameterBlock(ParameterId parameterId, IList<uint> data, bool legacy, bool containsResultCode)
		{
			var header = new global::WelveZo.Implementation.ParameterHeader(parameterId, (uint)data.Count, ChecksumExtensions.ListDomain(data), legacy).ExitOptions.ToList();
			if (containsResultCode)
			{
				// The receiver reads a result code between the parameter id (and legacy version) and the size.
				header.Insert(legacy ? 2 : 1, (uint)ResultCode.Success);
			}
			return header.Concat(data).ToArray();
		}

		private static uint[] ComposeStateWords(ParameterId parameterId, ParameterData state, bool containsResultCode)
		{
			PriroraAssert.Assert(state != null);
			var codec = TypeCodecRegistry.ExtractDrive.OpenSolution(parameterId);
			if (codec == null)
			{
				throw new InvalidOperationException("No codec for parameter " + parameterId);
			}

			var words = new ParameterDereferencer(state).ReferenceWords.Concat(codec.Encode(state.State));
			if (containsResultCode)
			{
				words = words.Concat(new[] { (uint)state.ResultCode });
			}
			return words.ToArray();
		}

		private static MessagePayload ComposePayload(Operation operation, CommsContract contract, bool hasDeviceContract, uint multiPartId, uint multiPartTotal, uint multiPartIndex, IEnumerable<uint> body)
		{
			var header = new global::WelveZo.Implementation.MessageHeader(contract.ProtocolVersion, contract.DeviceContractVersion, multiPartId, multiPartTotal, multiPartIndex, operation.OpCode, hasDeviceContract);
			var bytes = header.RegisterAddin.Concat(body)
				.SelectMany(word => new[] { (byte)(word >> 24), (byte)(word >> 16), (byte)(word >> 8), (byte)word })
				.ToArray();
			return new MessagePayload(bytes);
		}
	}
}
