/*
 * Console command that starts, stops or prints per-port recording of incoming MIDI bytes.
 * Recorders are kept in a static map keyed by port number. AddBytes feeds a port's recorder if one
 * exists, and Execute changes or reads that map depending on the switch given.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PRIRORA.MidiUtilsLib.Diagnostics
{
    public sealed class RecordIncomingMidiBytesCommand
    {
        /// <summary>
        /// Shared by all instances. A null value marks a port whose recording was ended.
        /// </summary>
        static readonly Dictionary<int, MidiByteRecorder> Recorders =
            new();

        const string PortNumberArgument = "PortNumber";
        const string StartRecordingArgument = "StartRecording";
        const string EndRecordingArgument = "EndRecordingAndClear";
        const string PrintArgument = "Print";

        /// <summary>
        /// A new Cmd is built on every access.
        /// </summary>
        public Cmd Cmd => new("ByteRecorder",
            "Print out the latest bytes received by the UDP port",
            Execute,
            new Argument[]
            {
                new MandatoryArgument(PortNumberArgument, "The MIDI port number."),
                new SwitchArgument('s', StartRecordingArgument,
                    "Start recording incoming bytes."),
                new SwitchArgument('e', EndRecordingArgument,
                    "End recording and clear cached data"),
                new SwitchArgument('p', PrintArgument, "Print the recorded bytes."),
            });

        /// <summary>
        /// Bytes for a port with no recorder, or with an ended one, are silently ignored.
        /// </summary>
        public static void AddBytes(int portNumber, byte[] bytes)
        {
            if (bytes == null)
            {
                Console.WriteLine("Invalid byte data.");

                return;
            }

            GetRecorder(portNumber)?.AddBytes(bytes);
        }

        void Execute(UserArgumentValues arguments)
        {
            // The port number must parse as Int32 and pass AssignerRegularityHelper.IsRegularValid
            // for AssignerRegularity.Midi.
            if (!arguments.GetInt32ValueForArgument(PortNumberArgument,
                    out var portNumber)
                || !AssignerRegularityHelper.IsRegularValid(AssignerRegularity.Midi, portNumber))
            {
                Console.WriteLine("Invalid port number.");

                return;
            }

            // Switches are checked in order s, e, p, and only the first one present runs.
            if (arguments.ArgumentIsPresent(StartRecordingArgument))
            {
                Console.WriteLine("Started caching bytes from interface.");
                // Replaces any existing recorder, so previously cached bytes are discarded; the
                // capacity is 100 bytes.
                Recorders[portNumber] = new MidiByteRecorder(100);

                return;
            }

            if (arguments.ArgumentIsPresent(EndRecordingArgument))
            {
                Console.WriteLine("Stopped caching bytes from interface.");
                // Stores null instead of removing the entry; GetRecorder then returns null and
                // Print reports nothing recorded.
                Recorders[portNumber] = null;

                return;
            }

            if (!arguments.ArgumentIsPresent(PrintArgument))
            {
                Console.WriteLine("Provide a switch argument.");

                return;
            }

            var recorder = GetRecorder(portNumber);
            if (recorder == null)
            {
                Console.WriteLine("No bytes have been recorded for port {0}", portNumber);

                return;
            }

            Console.WriteLine("Printing cached bytes from interface:");

            foreach (var j in recorder.GetBytes())
            {
                // Each byte is printed as two uppercase hex digits, for example 0xF1 as F1.
                Console.WriteLine(j.ToString("X2", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns null both for a port never started and for one that was ended.
        /// </summary>
        static MidiByteRecorder GetRecorder(int portNumber)
        {
            return Recorders.TryGetValue(portNumber, out var recorder)
                       ? recorder
                       : null;
        }
    }

}
