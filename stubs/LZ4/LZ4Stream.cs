// Stand-in for lz4net's LZ4Stream (lz4net is not served by NuGet). It hands the work on to the
// served K4os.Compression.LZ4.Streams, so what it writes is standard LZ4 frames that K4os' own
// LZ4Stream.Decode reads, and it reads what K4os' LZ4Stream.Encode writes.
using System;
using System.IO;
using System.IO.Compression;
using K4os.Compression.LZ4;
using K4os.Compression.LZ4.Streams;

namespace LZ4
{
    /// <summary>
    /// A compressing (write) or decompressing (read) stream over another stream. As with lz4net,
    /// what was written before a Flush can be read back at once: a flush closes the current LZ4
    /// frame, and what is written after it goes into the next frame. Reading goes on frame after
    /// frame to the end of the inner stream (to the end of the first frame when it cannot seek).
    /// </summary>
    public class LZ4Stream : Stream
    {
        private readonly Stream inner;
        private readonly CompressionMode mode;
        private readonly LZ4EncoderSettings encoderSettings;
        private Stream frame;
        private bool frameWritten;
        private bool firstFrameRead;

        /// <param name="innerStream">The stream written to or read from; closed with this stream.</param>
        /// <param name="compressionMode">Compress writes, Decompress reads.</param>
        /// <param name="highCompression">Slower, tighter compression.</param>
        /// <param name="blockSize">The size of the blocks the data is cut into.</param>
        public LZ4Stream(Stream innerStream, CompressionMode compressionMode, bool highCompression = false, int blockSize = 1024 * 1024)
        {
            inner = innerStream ?? throw new ArgumentNullException(nameof(innerStream));
            mode = compressionMode;
            encoderSettings = new LZ4EncoderSettings
            {
                BlockSize = blockSize,
                CompressionLevel = highCompression ? LZ4Level.L09_HC : LZ4Level.L00_FAST,
            };
        }

        public override bool CanRead => mode == CompressionMode.Decompress;
        public override bool CanWrite => mode == CompressionMode.Compress;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!CanRead) throw new NotSupportedException();
            while (true)
            {
                if (frame == null)
                {
                    bool more = inner.CanSeek ? inner.Position < inner.Length : !firstFrameRead;
                    if (!more) return 0;
                    frame = K4os.Compression.LZ4.Streams.LZ4Stream.Decode(inner, new LZ4DecoderSettings(), leaveOpen: true);
                    firstFrameRead = true;
                }
                int read = frame.Read(buffer, offset, count);
                if (read > 0 || count == 0) return read;
                frame.Dispose();
                frame = null;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!CanWrite) throw new NotSupportedException();
            if (frame == null)
            {
                frame = K4os.Compression.LZ4.Streams.LZ4Stream.Encode(inner, encoderSettings, leaveOpen: true);
            }
            frame.Write(buffer, offset, count);
        }

        /// <summary>Closes the frame written so far, then flushes the inner stream.</summary>
        public override void Flush()
        {
            if (CanWrite)
            {
                CloseFrame();
                inner.Flush();
            }
        }

        private void CloseFrame()
        {
            if (frame != null)
            {
                frame.Dispose();
                frame = null;
                frameWritten = true;
            }
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (CanWrite)
                {
                    // A stream closed with nothing written still holds one (empty) frame.
                    if (!frameWritten && frame == null) Write(new byte[0], 0, 0);
                    CloseFrame();
                }
                else
                {
                    frame?.Dispose();
                    frame = null;
                }
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
