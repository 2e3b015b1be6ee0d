using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using DanteApi;
using DanteFacade.ConMon;
using PRIRORA.DraneNo.Ownership;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Ownership;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace DanteStageBox.Driver.Tests
{
    /// <summary>The console's configured ownership: this desk owns under a shared name.</summary>
    internal sealed class Desk : IProvidesConfiguredOwnership
    {
        public static readonly Owner Owner = new Owner(new OwnerId(ConfiguredOwnershipProvider.SharedDanteInstanceId), new OwnerName("DESK-1"));

        public bool IsSharedOwnershipSupported => true;
        public string OwnershipName => "DESK-1";
        public bool IsOwnershipShared => true;
        public bool IsActiveOwner => true;
        public event EventHandler OwnershipNameChanged { add { } remove { } }
        public event EventHandler IsOwnershipSharedChanged { add { } remove { } }
        public event EventHandler IsActiveOwnerChanged { add { } remove { } }
    }

    /// <summary>
    /// A Dante stage box on the stand-in Dante network. What the console sends it, it keeps (the stand-in's
    /// ControlMessages), read here by the vendor decoder; what it reports, it composes as the box does
    /// and hands to the vendor handler as the ConMon client does.
    /// </summary>
    internal sealed class Box
    {
        /// <summary>The 8 I/O and 16 in stage boxes' model ids (DMC types 11-23-139 and 11-23-140).</summary>
        public static readonly byte[] EightInOut = { 0, 0, 0, 0, 0, 11, 23, 139 }, SixteenIn = { 0, 0, 0, 0, 0, 11, 23, 140 };
        public static readonly CommsContract Agreed = CommsContract.BuildWithHighestSupportedProtocolVersion(new PRIRORA.WelveZo.Version(1, 0));

        /// <summary>The vendor id of the console's messages to its boxes (others are Audinate's own).</summary>
        private static readonly byte[] Vendor = { 83, 83, 76, 0, 0, 0, 0, 0 };

        public readonly SimDevice Device;
        private readonly byte id;

        public Box(string name, byte id, byte[] model)
        {
            this.id = id;
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            Device = new SimDevice { Name = name, DefaultName = "SB-" + id, DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x57, id }, ManufacturerId = manufacturer, ModelId = model };
            DanteNetwork.Add(Device);
        }

        public static ParameterStateCollection Channel(ParameterId parameter, uint channel, object state) =>
            new ParameterStateCollection(parameter, new[] { new ParameterChannelData(channel, state) });

        public static ParameterStateCollection InputOwner(uint channel, Owner owner) =>
            new ParameterStateCollection(ParameterId.Owner, new[] { new OwnershipDomainData(new Domain(DomainId.AnalogueInputChannel, channel, 0), owner) });

        /// <summary>The box's bulk status: the states given, then the bulk status marker.</summary>
        public void ReportBulkStatus(params ParameterStateCollection[] states)
        {
            OperationContainer.Instance.TryGetOperation(typeof(UpdateParameterOperation), out var operation);
            var all = states.Concat(new[] { new ParameterStateCollection(ParameterId.BulkStatus, new ParameterData[0]) }).ToArray();
            var body = MessageComposer.Instance.ComposeMessagePayloads(operation, new Arguments(Result.Update, all) { CommsContract = Agreed }, true).Single().Data;
            Receive(body, id);
        }

        /// <summary>The states the console has asked the box to set, decoded, oldest first.</summary>
        public ParameterStateCollection[] SetsTaken()
        {
            SimControlMessage[] taken;
            lock (Device.ControlMessages) taken = Device.ControlMessages.ToArray();
            return taken.Where(m => m.VendorId.Take(3).SequenceEqual(Vendor.Take(3))).Select(m => Decode(m.Body)).Where(a => a.Result == Result.Set).SelectMany(a => a.ParameterStates).ToArray();
        }

        public object[] SetsOf(ParameterId parameter, uint channel) =>
            SetsTaken().Where(s => s.ParameterId == parameter).SelectMany(s => s.States).OfType<ParameterChannelData>()
                .Where(d => d.Channel == channel).Select(d => d.State).ToArray();

        /// <summary>The owners the console has asked the box to give the domains of <paramref name="domain"/>, by index.</summary>
        public (uint Index, Owner Owner)[] OwnerSetsOf(DomainId domain) =>
            SetsTaken().Where(s => s.ParameterId == ParameterId.Owner).SelectMany(s => s.States).OfType<OwnershipDomainData>()
                .Where(d => d.Domain.Id == domain).Select(d => (d.Domain.Index, (Owner)d.State)).ToArray();

        /// <summary>A control message from a box, as the ConMon client hands it to the vendor handler.</summary>
        private static unsafe void Receive(byte[] body, byte idByte)
        {
            var head = Vendor.Concat(new byte[] { 0, 0, 0, 0, 0, 0, 0x57, idByte })
                .Concat(BitConverter.GetBytes((ushort)0)).Concat(BitConverter.GetBytes((ushort)body.Length)).ToArray();
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                var message = typeof(RxMessage).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { new IntPtr(h), new IntPtr(b) });
                typeof(MessageHandler).GetMethod("HandleControlMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MessageHandler.Instance, new[] { message });
            }
        }

        /// <summary>A message the box took, read back by the vendor handler (from an id no device has, so no device takes it).</summary>
        private static Arguments Decode(byte[] body)
        {
            Instruction decoded = null;
            EventHandler<InstructionEventArgs> take = (s, e) => decoded = e.Instruction;
            MessageHandler.Instance.ReceivedInstruction += take;
            try { Receive(body, 0); }
            finally { MessageHandler.Instance.ReceivedInstruction -= take; }
            return decoded.OperationArguments;
        }
    }
}
