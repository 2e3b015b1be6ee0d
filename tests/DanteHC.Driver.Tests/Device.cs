using System;
using System.Linq;
using System.Reflection;
using DanteApi;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace DanteHC.Driver.Tests
{
    /// <summary>
    /// The Dante HC's side of the ConMon conversation: what it took is read back by the vendor
    /// decoder, and what it reports goes to the vendor handler as the ConMon client hands it over.
    /// </summary>
    internal static class Device
    {
        static readonly byte[] PriroraVendorId = { 83, 83, 76, 0, 0, 0, 0, 0 };

        /// <summary>The Prirora control messages the device took, read back by the vendor decoder.</summary>
        public static Arguments[] Taken(SimDevice device)
        {
            SimControlMessage[] messages;
            lock (device.ControlMessages) messages = device.ControlMessages.ToArray();
            return messages.Where(m => m.VendorId.SequenceEqual(PriroraVendorId)).Select(m => Decode(m.Body)).ToArray();
        }

        /// <summary>The device's update of these states, composed as the device does under its contract.</summary>
        public static void Report(SimDevice device, CommsContract contract, params ParameterStateCollection[] states)
        {
            OperationContainer.Instance.TryGetOperation(typeof(UpdateParameterOperation), out var operation);
            var body = MessageComposer.Instance.ComposeMessagePayloads(operation, new Arguments(Result.Update, states) { CommsContract = contract }, true).Single().Data;
            Receive(body, device.DeviceId);
        }

        static Arguments Decode(byte[] body)
        {
            Instruction decoded = null;
            EventHandler<InstructionEventArgs> take = (s, e) => decoded = e.Instruction;
            MessageHandler.Instance.ReceivedInstruction += take;
            // From an id no device has, so no device takes it.
            try { Receive(body, new byte[8]); }
            finally { MessageHandler.Instance.ReceivedInstruction -= take; }
            return decoded?.OperationArguments;
        }

        static unsafe void Receive(byte[] body, byte[] sourceDeviceId)
        {
            var head = PriroraVendorId.Concat(sourceDeviceId)
                .Concat(BitConverter.GetBytes((ushort)0)).Concat(BitConverter.GetBytes((ushort)body.Length)).ToArray();
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                var message = typeof(RxMessage).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { new IntPtr(h), new IntPtr(b) });
                typeof(MessageHandler).GetMethod("HandleControlMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MessageHandler.Instance, new[] { message });
            }
        }
    }
}
