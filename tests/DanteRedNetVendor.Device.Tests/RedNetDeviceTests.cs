using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.DanteRedNetVendor.Implementation;
using PRIRORA.DanteRedNetVendor.Implementation.Messaging;
using Xunit;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DanteRedNetVendor.Device.Tests
{
    /// <summary>The program hands the device driver in as processor; this one counts what reaches it.</summary>
    class Processor : IMessageProcessor
    {
        public int UnitChanges;
        public void ProcessUnitChangeMessage(UnitChangeMessage message) => UnitChanges++;
        public void ProcessCommandMessage(CommandMessage message) { }
    }

    public class RedNetDeviceTests
    {
        static readonly RedNetConMonMessagingGateway Gateway = new RedNetConMonMessagingGateway();
        static byte nextId;

        /// <summary>The program's ConMon client; left unconnected, it keeps what is queued on it.</summary>
        static Client client => DanteAPI.ConMonClient;

        /// <summary>An MP8R device built by the gateway with a fresh name and id (all zero when invalid).</summary>
        static RedNetConMonDevice Build(bool validId = true)
        {
            var id = new byte[8];
            id[7] = ++nextId;
            return (RedNetConMonDevice)Gateway.BuildOnlineDevice(new DeviceId(validId ? id : new byte[8]), new DeviceConstructionArguments("MP8R-" + nextId, client));
        }

        /// <summary>The messages to the device queued on the ConMon client, to be sent by its work loop.</summary>
        static TxMessage[] Queued(RedNetConMonDevice device)
        {
            var queue = (IEnumerable)typeof(Client).GetField("workQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            return queue.Cast<object>()
                .Select(entry => ((Delegate)entry.GetType().GetProperty("Action").GetValue(entry)).Target)
                .Select(closure => closure.GetType().GetFields().Select(f => f.GetValue(closure)).OfType<TxMessageRequest>().Single().Message)
                .Where(m => m.DestinationDeviceName == device.Name).ToArray();
        }

        static byte[] Header(TxMessage m) => m.Payload.Data.Take(12).ToArray();
        static byte[] Body(TxMessage m) => m.Payload.Data.Skip(16).ToArray();

        /// <summary>A unit-change reply from the device, as the ConMon client hands it to the vendor handler.</summary>
        static unsafe void ReceiveUnitChange(byte idByte)
        {
            var body = new byte[] { 0, 0, 0, 160, 0, 0, 0, 3, 0, 0, 0, 8, 0, 0, 0, 1 }.Concat(new byte[160]).ToArray();
            var head = new byte[] { 82, 101, 100, 110, 101, 116, 0, 0 }.Concat(new byte[] { 0, 0, 0, 0, 0, 0, 0, idByte })
                .Concat(BitConverter.GetBytes((ushort)0)).Concat(BitConverter.GetBytes((ushort)body.Length)).ToArray();
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                var message = typeof(RxMessage).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { new IntPtr(h), new IntPtr(b) });
                typeof(MessageHandler).GetMethod("HandleControlMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MessageHandler.Instance, new[] { message });
            }
        }

        static bool Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void GoingOnline_RequestsTheUnitStatusFromTheDevice()
        {
            var device = Build();

            device.IsOnline = true;

            var request = Assert.Single(Queued(device));
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0 }, Header(request));
        }

        [Fact]
        public void NoStatusIsRequested_WithoutAValidDeviceId_OrWhileOffline()
        {
            var invalid = Build(validId: false);
            invalid.IsOnline = true;
            var offline = Build();
            offline.IsOnlineAmbiguous = true;
            offline.SendDeviceAction(Constants.Command.ClearOvers);

            Assert.Empty(Queued(invalid));
            Assert.Empty(Queued(offline));
        }

        [Fact]
        public void Commands_BecomeMp8rCommandMessagesToTheDevice()
        {
            var device = Build();
            device.IsOnline = true;

            device.SendDeviceAction(Constants.Command.PanelLockOn);
            device.SendDeviceCommand(Constants.Command.SetTrimHeadroom, 300);
            device.SendChannelCommand(Constants.Command.SetChannelGain, 2, 40);

            var commands = Queued(device).Skip(1).ToArray();
            Assert.All(commands, m => Assert.Equal(new byte[] { 0, 0, 0, 32, 0, 0, 0, 6, 0, 0, 0, 8 }, Header(m)));
            Assert.Equal(new byte[] { 2, 0, 0, 0 }, Body(commands[0]).Take(4));
            Assert.Equal(new byte[] { 5, 0, 1, 44 }, Body(commands[1]).Take(4));
            Assert.Equal(new byte[] { 9, 0, 2, 40 }, Body(commands[2]).Take(4));
        }

        [Fact]
        public void UnitChanges_ReachTheProcessor_ButAreHeldBackWhileACommandSettles_ThenTheStatusIsRequested()
        {
            var device = Build();
            var processor = new Processor();
            device.SetMessageProcessor(processor);
            device.IsOnline = true;

            device.SendChannelCommand(Constants.Command.SetChannelPhantom, 1, 1);
            ReceiveUnitChange(nextId);
            Assert.Equal(0, processor.UnitChanges);

            Assert.True(Until(() => Queued(device).Length == 3));
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 1 }, Header(Queued(device)[2]).Take(8));
            Assert.True(Until(() => { ReceiveUnitChange(nextId); return processor.UnitChanges > 0; }));
        }
    }
}
