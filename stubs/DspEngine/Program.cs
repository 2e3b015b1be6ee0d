// The DSP engine node stand-in as a program, for running the audio server (020) by hand: `mono DspEngine.exe [address]`
// (default 127.0.0.1) starts one node on the port the audio engine links to and writes each message it receives, its
// command and length, until Ctrl+C.
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace PRIRORA.DspEngine
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            var node = new DspEngineNode(IPAddress.Parse(address), 50000);
            Console.WriteLine("DSP engine node on " + address + ":50000; Ctrl+C stops it.");
            for (int shown = 0; ; Thread.Sleep(100))
                foreach (ReceivedMessage message in node.Received.Skip(shown))
                {
                    Console.WriteLine("command " + message.Command + ", length " + message.Payload.Length);
                    shown++;
                }
        }
    }
}
