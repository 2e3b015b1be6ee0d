// Stand-in for EmberLib.Framing, the Ember+ library's packet framing (not served by NuGet): only the members that the
// Ember+ provider (068) calls, written from those callers. The framing is this stand-in's own: each package is
// BOF, then slot, kind, flags, payload and a CRC-16 of those, byte-stuffed, then EOF.
using System;
using System.Collections.Generic;

namespace EmberLib.Framing
{
    internal static class Frame
    {
        internal const byte Bof = 0xC0;
        internal const byte Eof = 0xC1;
        internal const byte Esc = 0xDB;
        internal const byte EscXor = 0x20;

        internal const byte KindData = 1;
        internal const byte KindKeepAliveRequest = 2;
        internal const byte KindKeepAliveResponse = 3;

        internal const byte FlagFirst = 0x80;
        internal const byte FlagLast = 0x40;

        /// <summary>CRC-16 (polynomial 0x1021, start 0xFFFF) over the unstuffed frame content.</summary>
        internal static ushort Crc(IList<byte> data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        internal static byte[] Build(byte slot, byte kind, byte flags, IList<byte> payload, int offset, int count)
        {
            var content = new List<byte>(count + 5) { slot, kind, flags };
            for (int i = 0; i < count; i++)
            {
                content.Add(payload[offset + i]);
            }
            ushort crc = Crc(content, content.Count);
            content.Add((byte)(crc >> 8));
            content.Add((byte)crc);

            var framed = new List<byte>(content.Count + 8) { Bof };
            foreach (byte b in content)
            {
                if (b == Bof || b == Eof || b == Esc)
                {
                    framed.Add(Esc);
                    framed.Add((byte)(b ^ EscXor));
                }
                else
                {
                    framed.Add(b);
                }
            }
            framed.Add(Eof);
            return framed.ToArray();
        }
    }

    /// <summary>
    /// Collects encoded bytes and hands them on as framed packages of at most maxPackageLength payload bytes; Finish
    /// sends the last one.
    /// </summary>
    public class FramingBerOutput
    {
        private readonly int maxPackageLength;
        private readonly byte slotId;
        private readonly List<byte> pending = new List<byte>();
        private bool first = true;

        public FramingBerOutput(int maxPackageLength, byte slotId, EventHandler<PackageReadyArgs> packageReady)
        {
            if (maxPackageLength < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxPackageLength));
            }
            this.maxPackageLength = maxPackageLength;
            this.slotId = slotId;
            PackageReady = packageReady;
        }

        public event EventHandler<PackageReadyArgs> PackageReady;

        internal void Write(byte[] bytes)
        {
            pending.AddRange(bytes);
            while (pending.Count > maxPackageLength)
            {
                Emit(maxPackageLength, false);
            }
        }

        public void Finish()
        {
            Emit(pending.Count, true);
            first = true;
        }

        private void Emit(int count, bool last)
        {
            byte flags = (byte)((first ? Frame.FlagFirst : 0) | (last ? Frame.FlagLast : 0));
            byte[] framed = Frame.Build(slotId, Frame.KindData, flags, pending, 0, count);
            pending.RemoveRange(0, count);
            first = false;
            PackageReady?.Invoke(this, new PackageReadyArgs(framed));
        }

        public class PackageReadyArgs : EventArgs
        {
            public PackageReadyArgs(byte[] framedPackage)
            {
                FramedPackage = framedPackage;
            }

            public byte[] FramedPackage { get; }

            public int FramedPackageLength => FramedPackage.Length;
        }
    }

    /// <summary>
    /// Takes received bytes in any split, unstuffs and checks each package, answers keep-alive requests and joins the
    /// payloads of one message until its last package, which goes to OnMessage.
    /// </summary>
    public abstract class FramingReader : IDisposable
    {
        private readonly List<byte> frame = new List<byte>();
        private readonly List<byte> message = new List<byte>();
        private bool inFrame;
        private bool escaped;
        private bool inMessage;

        protected FramingReader(EventHandler<KeepAliveRequestReceivedArgs> keepAliveRequestReceived)
        {
            KeepAliveRequestReceived = keepAliveRequestReceived;
        }

        public event EventHandler<KeepAliveRequestReceivedArgs> KeepAliveRequestReceived;

        public event EventHandler<FramingErrorArgs> FramingError;

        public void ReadBytes(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                byte b = buffer[i];
                if (b == Frame.Bof)
                {
                    if (inFrame)
                    {
                        OnFramingError("Package start inside a package");
                    }
                    inFrame = true;
                    escaped = false;
                    frame.Clear();
                }
                else if (!inFrame)
                {
                    OnFramingError("Byte outside a package");
                }
                else if (b == Frame.Eof)
                {
                    inFrame = false;
                    ReadFrame();
                }
                else if (b == Frame.Esc)
                {
                    escaped = true;
                }
                else
                {
                    frame.Add(escaped ? (byte)(b ^ Frame.EscXor) : b);
                    escaped = false;
                }
            }
        }

        private void ReadFrame()
        {
            if (frame.Count < 5)
            {
                OnFramingError("Package too short");
                return;
            }
            ushort crc = (ushort)((frame[frame.Count - 2] << 8) | frame[frame.Count - 1]);
            if (crc != Frame.Crc(frame, frame.Count - 2))
            {
                OnFramingError("Package checksum mismatch");
                return;
            }
            byte slot = frame[0], kind = frame[1], flags = frame[2];
            if (kind == Frame.KindKeepAliveRequest)
            {
                byte[] response = Frame.Build(slot, Frame.KindKeepAliveResponse, 0, frame, 0, 0);
                KeepAliveRequestReceived?.Invoke(this, new KeepAliveRequestReceivedArgs(response));
                return;
            }
            if (kind != Frame.KindData)
            {
                return;
            }
            if ((flags & Frame.FlagFirst) != 0)
            {
                message.Clear();
                inMessage = true;
            }
            else if (!inMessage)
            {
                OnFramingError("Package continues no message");
                return;
            }
            message.AddRange(frame.GetRange(3, frame.Count - 5));
            if ((flags & Frame.FlagLast) != 0)
            {
                inMessage = false;
                OnMessage(message.ToArray());
            }
        }

        protected abstract void OnMessage(byte[] message);

        private void OnFramingError(string text)
        {
            FramingError?.Invoke(this, new FramingErrorArgs(text));
        }

        public virtual void Dispose()
        {
            frame.Clear();
            message.Clear();
            inFrame = inMessage = false;
        }

        public class FramingErrorArgs : EventArgs
        {
            public FramingErrorArgs(string message)
            {
                Message = message;
            }

            public string Message { get; }
        }

        public class KeepAliveRequestReceivedArgs : EventArgs
        {
            public KeepAliveRequestReceivedArgs(byte[] response)
            {
                Response = response;
            }

            /// <summary>The framed keep-alive response to send back.</summary>
            public byte[] Response { get; }

            public int ResponseLength => Response.Length;
        }
    }
}
