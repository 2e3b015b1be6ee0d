using System;
using System.Collections;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.WelveZo.Diagnostics.Tests
{
    /// <summary>
    /// The vendor commands typed at the server's console under DANTE PRIRORA. The ConMon client is left unconnected,
    /// so what the commands send stays queued on it and is read back from there.
    /// </summary>
    public class CommandTests
    {
        static readonly CmdLevel Root;

        static CommandTests()
        {
            Root = Interp.Instance.CurrentLevel;
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(ICommand).Assembly), new AssemblyCatalog(typeof(Command).Assembly));
            new CompositionContainer(catalog).GetExportedValues<IServerBootstrapComponent>();
        }

        static string Type(string line)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(line + "\n"));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            Interp.Instance.CurrentLevel = Root;
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        /// <summary>The vendor messages queued on the program's ConMon client, each with the channel it goes on.</summary>
        static Tuple<TxMessage, ChannelType>[] Queued(string description)
        {
            var queue = (IEnumerable)typeof(Client).GetField("workQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DanteAPI.ConMonClient);
            return queue.Cast<object>()
                .Select(entry => ((Delegate)entry.GetType().GetProperty("Action").GetValue(entry)).Target)
                .Select(closure => closure.GetType().GetFields().Select(f => f.GetValue(closure)).ToArray())
                .Select(fields => Tuple.Create(fields.OfType<TxMessageRequest>().Single().Message, fields.OfType<ChannelType>().DefaultIfEmpty(ChannelType.Control).Single()))
                .Where(m => m.Item1.ToString().Contains("[dscr: " + description + "]")).ToArray();
        }

        /// <summary>The opcode word that follows the multi-part words of a payload without a device contract version.</summary>
        static uint OpCode(TxMessage message) =>
            message.Payload.Data.Skip(16).Take(4).Aggregate(0u, (word, b) => (word << 8) | b);

        const string Control = "Diagnostics.SendControlMessageCommand";
        const string Monitoring = "Diagnostics.SendMonitoringMessageCommand";

        [Fact]
        public void OperationsListsTheVendorOperations()
        {
            string output = Type("DANTE PRIRORA OPerations");

            foreach (var name in new[] { "Echo", "No", "RequestParameter", "SetParameter", "SpiRead", "SpiWrite", "UpdateParameter" })
            {
                Assert.Contains(name, output);
            }
        }

        [Fact]
        public void TxConSendsTheOperationsTestMessageToTheDevice()
        {
            Type("DANTE PRIRORA TXCon SetParam stagebox-1");

            var sent = Assert.Single(Queued(Control), m => m.Item1.DestinationDeviceName == "stagebox-1");
            Assert.Equal(ChannelType.Control, sent.Item2);
            Assert.Equal(1u, OpCode(sent.Item1));
            Assert.Equal(Implementation.Constants.PriroraVendorId, sent.Item1.VendorId);
        }

        [Fact]
        public void TxMonGoesToAllDevicesUnlessOneIsNamed()
        {
            int before = Queued(Monitoring).Length;

            Type("DANTE PRIRORA TXMon Echo");
            Type("DANTE PRIRORA TXMon UpdateParam -d mixer-2");

            var sent = Queued(Monitoring).Skip(before).ToArray();
            Assert.Equal(2, sent.Length);
            Assert.Equal(string.Empty, sent[0].Item1.DestinationDeviceName);
            Assert.Equal(ChannelType.VendorBroadcast, sent[0].Item2);
            Assert.Equal(4u, OpCode(sent[0].Item1));
            Assert.Equal("mixer-2", sent[1].Item1.DestinationDeviceName);
            Assert.Equal(ChannelType.Monitoring, sent[1].Item2);
            Assert.Equal(3u, OpCode(sent[1].Item1));
        }

        [Fact]
        public void UnknownOperationsAndOperationsWithoutTestDataSendNothing()
        {
            int before = Queued(Control).Length;

            Assert.Contains("Unknown operation: Bogus", Type("DANTE PRIRORA TXCon Bogus stagebox-1"));
            Assert.Contains("No test data defined for SpiReadOperation", Type("DANTE PRIRORA TXCon SpiRead stagebox-1"));

            Assert.Equal(before, Queued(Control).Length);
        }
    }
}
