// Stand-in for EmberLib.Glow.Framing, the Ember+ library's framed Glow output and reader (not served by NuGet): only
// the members that the Ember+ provider (068) calls, written from those callers.
using System;
using EmberLib.AsyncDomReader;
using EmberLib.Framing;

namespace EmberLib.Glow.Framing
{
    /// <summary>Framed output of encoded Glow trees (GlowContainer.Encode writes here).</summary>
    public class GlowOutput : FramingBerOutput
    {
        public GlowOutput(bool berOutputIsApplication, int maxPackageLength, byte slotId, EventHandler<PackageReadyArgs> packageReady)
            : base(maxPackageLength, slotId, packageReady)
        {
            BerOutputIsApplication = berOutputIsApplication;
        }

        internal bool BerOutputIsApplication { get; }
    }

    /// <summary>
    /// Reads framed Glow messages: each whole message is decoded and raised as RootReady; one that does not decode
    /// raises Error instead (code 1: truncated or overlong, 2: unknown element, 3: bad value).
    /// </summary>
    public class GlowReader : FramingReader
    {
        public GlowReader(EventHandler<RootReadyArgs> rootReady, EventHandler<KeepAliveRequestReceivedArgs> keepAliveRequestReceived)
            : base(keepAliveRequestReceived)
        {
            RootReady = rootReady;
        }

        public event EventHandler<RootReadyArgs> RootReady;

        public event EventHandler<ErrorArgs> Error;

        protected override void OnMessage(byte[] message)
        {
            GlowElement root;
            try
            {
                int position = 0;
                root = GlowCodec.ReadElement(message, ref position, message.Length);
                if (position != message.Length)
                {
                    throw new GlowFormatException(1, "Bytes after the message's root");
                }
            }
            catch (GlowFormatException ex)
            {
                Error?.Invoke(this, new ErrorArgs(ex.Code, ex.Message));
                return;
            }
            RootReady?.Invoke(this, new RootReadyArgs(root));
        }

        public class ErrorArgs : EventArgs
        {
            public ErrorArgs(int errorCode, string message)
            {
                ErrorCode = errorCode;
                Message = message;
            }

            public int ErrorCode { get; }

            public string Message { get; }
        }
    }
}
