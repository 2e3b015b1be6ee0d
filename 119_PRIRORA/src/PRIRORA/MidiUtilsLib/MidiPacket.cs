/*
 * Pairs a received byte array with its timestamp, and bundles a list of such packets as event
 * arguments.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.MidiUtilsLib
{
    public class MidiPacket
    {
        readonly byte[] _bytes;
        readonly ulong _timestamp;

        public MidiPacket(ulong timestamp, byte[] bytes)
        {
            _timestamp = timestamp;
            // The array is kept by reference, so GetBytes returns that same array and any change
            // to it shows in later calls.
            _bytes = bytes;
        }

        public ulong TimeStamp { get { return _timestamp; } }

        public int Length { get { return _bytes.Length; } }

        public byte[] GetBytes() { return _bytes;  }
    }

    public class MidiPacketsEventArgs : EventArgs
    {
        private readonly List<MidiPacket> _packets;

        public MidiPacketsEventArgs(List<MidiPacket> packets)
        {
            _packets = packets;
        }

        public List<MidiPacket> Packets { get { return _packets; } }

    }
}
