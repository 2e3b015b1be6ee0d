/*
 * Keeps a bounded, thread-locked FIFO of the most recently received bytes.
 */
using System.Collections.Generic;

namespace PRIRORA.MidiUtilsLib.Diagnostics
{
    public class MidiByteRecorder
    {
        readonly object syncLock = new();
        readonly Queue<byte> bytes;
        readonly int bufferSize;

        public MidiByteRecorder(int bufferSize)
        {
            this.bufferSize = bufferSize;
            bytes = new Queue<byte>(this.bufferSize);
        }

        internal void AddBytes(byte[] data)
        {
            foreach (var j in data)
            {
                AddByte(j);
            }
        }

        internal byte[] GetBytes()
        {
            lock (syncLock)
            {
                return bytes.ToArray();
            }
        }

        /// <summary>
        /// When the queue is full the oldest byte is dropped first. Example: with bufferSize 3,
        /// adding 1, 2, 3, 4 leaves 2, 3, 4. AddBytes takes the lock once per byte, so bytes from
        /// two concurrent calls can interleave.
        /// </summary>
        void AddByte(byte value)
        {
            lock (syncLock)
            {
                if (bytes.Count == bufferSize)
                {
                    bytes.Dequeue();
                }

                bytes.Enqueue(value);
            }
        }
    }
}
