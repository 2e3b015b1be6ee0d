/*
 * Renders tile bitmaps and pushes them to a USB tile as horizontal pages of bytes, sending only
 * the pages whose bytes changed since the last transmission. Send, Send(TileBitmap) and Resend run
 * on the caller's thread: they take a snapshot of the bitmap and park it in a static queue and
 * dictionary that all displays share. A single background thread, started by the static
 * constructor, drains these. The thread converts each snapshot to an LCD buffer, compares it page
 * by page with the previous buffer and queues one message for each changed page.
 */
using System;
using System.Collections.Generic;

using PRIRORA.DeviceManagement.IO;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles
{
    public abstract class TileBitmapDisplay : TileOutput, IDisposable
    {
        #region Construction

        /// <summary>
        /// Constructs a USB Tile bitmap display, the width and the height must be write for each concrete tile
        /// and cannot change.
        /// </summary>
        /// <param name="bitmapWidth">Tile width in pixels.</param>
        /// <param name="bitmapHeight">Tile height in pixels.</param>
        protected TileBitmapDisplay(DeviceManagement.PriroraDevice tile, int num, int bitmapWidth, int bitmapHeight)
            : base(tile, num)
        {
            // The page geometry is fixed here. For example, a 128x64 bitmap gives a page length of
            // 128 bytes and 64 / 8 = 8 pages. A height that is not a multiple of 8 is truncated,
            // so a height of 60 gives 7 pages.
            Bitmap = new TileBitmap(bitmapWidth, bitmapHeight);
            OverrideBitmap = null;

            // The page length is sent as one byte, so the width is asserted to be below 255 before
            // it is narrowed.
            PriroraAssert.Assert((bitmapWidth < Byte.MaxValue), "Page length is too long to send.");
            m_pageLength = (Byte)bitmapWidth;
            m_pages = bitmapHeight / 8;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This bitmap.
        /// </summary>
        public TileBitmap Bitmap { get; private set; }

        /// <summary>
        /// Gets or sets whether to send a different bitmap, if this is non-null.
        /// </summary>
        private TileBitmap OverrideBitmap { get; set; }

        /// <summary>
        /// Width of bitmap.
        /// </summary>
        public int BitmapWidth { get { return Bitmap.Width; } }

        /// <summary>
        /// Height of bitmap.
        /// </summary>
        public int BitmapHeight { get { return Bitmap.Height; } }

        #endregion

        #region Methods

        /// <summary>
        /// Re-draw screen even if same as before.
        /// </summary>
        public override void Resend()
        {
            // With no previous buffer, ActuallySendBitmap treats every page as changed and queues
            // all of them.
            m_previousBuffer = null;
            OnUpdate();
        }

        /// <summary>
        /// This causes the string or bitmap to be sent to the USB tile this instance addresses.
        /// </summary>
        /// <remarks>Only changes since last time are actually transmitted.</remarks>
        public void Send()
        {
            // Once Send(TileBitmap) has set an override, this overload sends nothing, so later
            // edits to Bitmap stay off the tile. Passing null to Send(TileBitmap) clears the
            // override.
            if (OverrideBitmap != null)
            {
                return;
            }
            OnUpdate();
        }

        /// <summary>
        /// Send new bitmap.
        /// </summary>
        public void Send(TileBitmap newBitmap)
        {
            // The override persists after this call. Passing null makes OnUpdate fall back to
            // Bitmap.
            OverrideBitmap = newBitmap;
            OnUpdate();
        }

        private void OnUpdate()
        {
            // The snapshot is taken before the lock, so the lock only covers the queue and
            // dictionary updates.
            TileBitmap.ColourBitmapData src = (OverrideBitmap ?? Bitmap).CopyToSystemMemory();
            lock (m_lock)
            {
                // A display is enqueued only if it has no pending entry. The dictionary entry is
                // then overwritten, so several calls made before the thread runs collapse into the
                // latest snapshot.
                if (!m_newDataPerInstance.ContainsKey(this))
                {
                    m_newDataInstances.Enqueue(this);
                }
                m_newDataPerInstance[this] = src;
            }

            // This wakes the update thread. Several Set calls made before it wakes count as one,
            // which is enough because the thread drains the whole queue.
            m_newDataEvent.Set();
        }

        public void InverseDisplay(bool inverse)
        {
            // The message is built and queued directly on the caller's thread, bypassing the
            // update queue. Its payload is the tile number followed by 1 for inverse or 0 for
            // normal.
            var MsgBuffer = TxMessage.Allocate((Byte)TempestMessageType.TEST_EINVERT_OUTPUT_TILE_BITMAP);
            MsgBuffer.AddByte((Byte)m_num);
            MsgBuffer.AddByte((Byte)(inverse ? 1 : 0));
            MsgBuffer.End();

            m_tile.QueueForSend(GetMessageKey((Byte)TempestMessageType.TEST_EINVERT_OUTPUT_TILE_BITMAP), MsgBuffer, false);
        }

        /// <remarks>Runs on non-GUI thread.</remarks>
        private void ActuallySendBitmap(TileBitmap.ColourBitmapData src)
        {
            var newBuffer = TileBitmap.RenderColourBitmapDataToLcdBuffer(src);

            // Every page comparison and slice below depends on the buffer being exactly m_pages *
            // m_pageLength bytes long.
            PriroraAssert.Assert(newBuffer.Length == m_pageLength * m_pages,
                             "TileBitmapDisplay SendBuffer new buffer is incorrect size");

            // Check if we can skip this update.
            byte[] prevBuffer = m_previousBuffer;
            // There is no buffer to diff against on the first send or after Resend, so every page
            // is sent.
            if (prevBuffer == null)
            {
                for (int i = 0; i < m_pages; i++)
                    OrderBitmap(newBuffer, i, m_pageLength);
            }
            else
            {
                for (int i = 0; i < m_pages; i++)
                {
                    if (CheckPane(prevBuffer, newBuffer, i, m_pageLength) == false)
                        OrderBitmap(newBuffer, i, m_pageLength);
                }
            }

            // This is stored after ordering, so the next diff is made against what was just
            // queued.
            m_previousBuffer = newBuffer;
        }

        /// <summary>
        /// Returns true when the page's bytes are identical. For example, pane 2 with a page length
        /// of 128 compares bytes 256 to 383.
        /// </summary>
        private static Boolean CheckPane(byte[] prevBuffer, byte[] newBuffer, Int32 pane, Byte pageLength)
        {
            var begin = pane * pageLength;
            var end = begin + pageLength;

            for (var i = begin; i < end; i++)
            {
                if (prevBuffer[i] != newBuffer[i])
                    return false;
            }

            return true;
        }

        /// <remarks>Runs on non-GUI thread.</remarks>
        private void OrderBitmap(byte[] newBuffer, Int32 pane, Byte pageLength)
        {
            lock (m_lockObject)
            {
                var MsgBuffer = TxMessage.Allocate((byte)TempestMessageType.TEST_FORCE_OUTPUT_TILE_BITMAP);
                MsgBuffer.AddByte((byte)m_num);
                MsgBuffer.AddByte((Byte)pane);
                // The payload is the page's own slice of the buffer, after the tile number and
                // page index bytes.
                MsgBuffer.AddBuffer(newBuffer, pane * pageLength, pageLength);
                MsgBuffer.End();

                // The page index is appended to the key, so messages for different pages of the
                // same tile get distinct keys.
                var key = String.Format("{0}_{1}", GetMessageKey((byte)TempestMessageType.TEST_FORCE_OUTPUT_TILE_BITMAP), pane);
                m_tile.QueueForSend(key, MsgBuffer, true);
            }
        }

        /// <summary>
        /// How long in ms to wait between updates. Default is 0 meaning send bitmaps as fast as possible.
        /// </summary>
        public static void SetUpdateThreadDelay(Int32 newDelay)
        {
            // Negative values are ignored and the previous delay is kept. Zero means no pause.
            if (newDelay < 0)
            {
                return;
            }

            m_updateThreadDelay = newDelay;
        }

        /// <remarks>Runs on non-GUI thread.</remarks>
        private static void OnUpdateThread()
        {
            ThreadManager.Add((String)null);

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // The outer loop checks for shutdown only after the inner loop has drained the
                // queue.
                m_newDataEvent.WaitOne();
                for (;;)
                {
                    TileBitmap.ColourBitmapData peekData = null;
                    TileBitmapDisplay display;
                    lock (m_lock)
                    {
                        // The dictionary entry is removed together with the dequeue, so a later
                        // OnUpdate for the same display enqueues it again.
                        if (m_newDataInstances.Count > 0)
                        {
                            display = m_newDataInstances.Dequeue();
                            peekData = m_newDataPerInstance[display];
                            m_newDataPerInstance.Remove(display);
                        }
                        else
                        {
                            display = null;
                        }
                    }

                    if (display != null)
                    {
                        // Rendering and sending happen outside the lock, so callers can queue new
                        // snapshots meanwhile.
                        display.ActuallySendBitmap(peekData);
                    }

                    // The delay is applied after every pass, including the final pass that finds
                    // the queue empty.
                    if (m_updateThreadDelay > 0)
                    {
                        System.Threading.Thread.Sleep(m_updateThreadDelay);
                    }

                    // An empty queue ends the drain, and control returns to waiting on the event.
                    if (display == null)
                    {
                        break;
                    }
                }
            }
        }

        protected virtual void Dispose(Boolean canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                Bitmap.Dispose();
                // This disposes the bitmap that was passed to Send(TileBitmap), as well as this
                // display's own bitmap.
                if (OverrideBitmap != null)
                {
                    OverrideBitmap.Dispose();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Fields
        
        private readonly Byte m_pageLength;
        private readonly Int32 m_pages;
        private byte[] m_previousBuffer;

        /// <summary>
        /// These static fields are shared by every display instance and are guarded by m_lock. The
        /// queue keeps displays in arrival order, and the dictionary holds each one's latest
        /// snapshot.
        /// </summary>
        private static readonly Queue<TileBitmapDisplay> m_newDataInstances = new Queue<TileBitmapDisplay>();
        private static readonly Dictionary<TileBitmapDisplay, TileBitmap.ColourBitmapData> m_newDataPerInstance = new Dictionary<TileBitmapDisplay, TileBitmap.ColourBitmapData>();
        private static readonly Object m_lock = new Object();
        private static readonly System.Threading.AutoResetEvent m_newDataEvent = new System.Threading.AutoResetEvent(false);
        private static Int32 m_updateThreadDelay = 0;

        /// <summary>
        /// Runs once, when the type is first used. The thread is a background thread, so it does
        /// not keep the process alive.
        /// </summary>
        static TileBitmapDisplay()
        {
            var thread = new System.Threading.Thread(OnUpdateThread)
                             {
                                 IsBackground = true,
                                 Name = "TileBitmapDisplay Send bitmap over USB thread",
                                 Priority = System.Threading.ThreadPriority.BelowNormal
                             };
            thread.Start();
            ThreadManager.Add(thread);
        }

        #endregion
    }
}
