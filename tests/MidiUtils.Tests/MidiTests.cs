using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.Diagnostics;
using PRIRORA.MidiUtilsLib.MidiV2;
using Xunit;

namespace MidiUtils.Tests
{
    public class MidiTests
    {
        class Port : IMidiPort
        {
            public readonly List<(string Bytes, int Delay)> Sent = new List<(string, int)>();
            public int Index => 1;
            public void TxMsg(byte[] data, int msDelayAfterSend = 0) => Sent.Add((BitConverter.ToString(data), msDelayAfterSend));
        }

        [Fact]
        public void SequenceIsSentInPiecesSplitAtEachDelay()
        {
            var port = new Port();
            new MidiHandler(port).TxMidiSequence(new MidiSequence(
                new NoteOnMessage(1, 0x3C, 0x64), new NoteOnMessage(2, 0x3E, 0x64), new PriroraMidiTxDelayMessage(5),
                new NoteOffMessage(1, 0x3C, 0)));

            Assert.Equal(new[] { ("91-3C-64-92-3E-64", 5), ("81-3C-00", 0) }, port.Sent);
        }

        [Fact]
        public void SysExSplitIntoUmpPacketsIsJoinedBackWithItsFraming()
        {
            var payload = new List<byte> { 0x7F, 0x7F, 0x01, 0x01, 0x41, 0x02, 0x03, 0x04 };
            byte[] start = UmpSysExMessageBuilder.MakeUmpSysExMessage(0, UmpSysExStatus.Start, 6, 0, payload);
            byte[] end = UmpSysExMessageBuilder.MakeUmpSysExMessage(0, UmpSysExStatus.End, 2, 6, payload);
            int[] words =
            {
                BitConverter.ToInt32(start, 0), BitConverter.ToInt32(start, 4),
                BitConverter.ToInt32(end, 0), BitConverter.ToInt32(end, 4)
            };

            int used = new UmpMessageTranslator().BuildNextMidiPacket(words, 0, 7, out MidiPacket packet);

            Assert.Equal(4, used);
            Assert.Equal("F0-7F-7F-01-01-41-02-03-04-F7", BitConverter.ToString(packet.GetBytes()));
        }

        static string Type(string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        [Fact]
        public void ByteRecorderKeepsAPortsBytesOnlyForAValidMidiPort()
        {
            Interp.Instance.AddCmd(new RecordIncomingMidiBytesCommand().Cmd);

            Assert.Contains("Invalid port number.", Type("ByteRecorder 21 -s\n"));
            Type("ByteRecorder 3 -s\n");
            RecordIncomingMidiBytesCommand.AddBytes(3, new byte[] { 0x90, 0x3C });
            RecordIncomingMidiBytesCommand.AddBytes(4, new byte[] { 0x80 });
            string printed = Type("ByteRecorder 3 -p\n");

            Assert.Contains("90" + Environment.NewLine + "3C" + Environment.NewLine, printed);
            Assert.DoesNotContain("80", printed);
        }
    }
}
