namespace USBTiles.Broadcast
{
    using System.Drawing;
    using PRIRORA.DeviceManagement;
    using PRIRORA.USBTiles;
    using PRIRORA.UtilsLib.Ranges;
    using TileBitmapDisplayFonts = PRIRORA.USBTiles.TileBitmapDisplayFonts;

    /// <summary>
    /// Progress bar.
    /// </summary>
    internal class ProgressTileDisplay : TileBitmapDisplay
    {
        /// <summary>Width of the device.</summary>
        private const int TileWidth = 96;

        /// <summary>Height of the device.</summary>
        private const int TileHeight = 64;

        /// <summary>Maximum value for the progress bar.</summary>
        private const int MaximumProgress = 255;
        /// <summary>
        /// The border pen is owned by this instance and released in Dispose; its 5-pixel width
        /// matters for how the border fits the tile.
        /// </summary>
        private readonly Pen borderPen = new Pen(Brushes.Black, 5);        /// <summary>Progress value used when loading completes.</summary>
        private const int CompleteProgress = 200;

        /// <summary>Current progress value.</summary>
        private int progress = CompleteProgress;

        /// <summary>
        /// Clears any picture the device holds for this tile so the first drawn frame starts from a
        /// blank display.
        /// </summary>
        public ProgressTileDisplay(BroadcastTile device, int tileId)
            : base(device, tileId, TileWidth, TileHeight)
        {
            device.GetLineStatus((byte)tileId);
        }

        /// <summary>Gets the progress value.</summary>
        /// <returns>Returns an integer indicating the progress value.</returns>
        public int GenerateActivity()
        {
            return this.progress;
        }

        /// <summary>Adds onto the progress by the requested value.</summary>
        /// <param name="amount">The amount of progress to add.</param>
        public void AttachDatabase(int amount)
        {
            // Goes through the setter so the sum is clamped; adding past the top stops at 255, and
            // a negative amount never drops below 1.
            this.RegisterDockingPane(this.progress + amount);
        }

        /// <summary>Completes loading up the progress bar.</summary>
        public void NavigateBuilder()
        {
            this.RegisterDockingPane(CompleteProgress);
        }

        /// <summary>Changes the progress value to the requested value.</summary>
        /// <param name="value">The new progress value.</param>
        public void RegisterDockingPane(int value)
        {
            this.progress = value;
            // Clamps into 1 to 255, so zero and negative input become 1 and the displayed
            // percentage is never below 0.
            this.progress = RangeLimitHelper.RangeLimit(this.progress, 1, MaximumProgress);
        }

        /// <summary>Displays the current progress percentage onscreen.</summary>
        /// <param name="drawBorder">A bool indicating whether to draw a border around the image, or not.</param>
        public void TestMemory(bool drawBorder)
        {
            TileBitmap tileBitmapToDisplay = new TileBitmap(TileWidth, TileHeight);
            // Integer division truncates: 200 shows as 78%, 1 shows as 0%, and only 255 shows
            // 100%.
            string messageToDisplay = $"{(this.progress * 100) / MaximumProgress}{"%"}";

            // Clearing first keeps the frame free of leftover pixels before the text is drawn.
            tileBitmapToDisplay.ClearScreen();
            tileBitmapToDisplay.DrawString(messageToDisplay, true, TileBitmapDisplayFonts.FontList.Arial_12);
            if (drawBorder == true)
            {
                // The rectangle is inset 2 pixels and shrunk by 5, so the 5-pixel stroke stays
                // within the 96 by 64 tile.
                tileBitmapToDisplay.DrawRectangle(this.borderPen, 2, 2, TileWidth - 5, TileHeight - 5);
            }
            this.Send(tileBitmapToDisplay);
        }

        /// <summary>
        /// Releases all the resources used by this instance.
        /// </summary>
        /// <param name="canDisposeManagedResources"><b>True</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources == true)
                {
                    // The pen is freed only on explicit disposal; finalizer-driven calls leave
                    // managed objects alone.
                    this.borderPen.Dispose();
                }
            }
            finally
            {
                // Runs even if releasing the pen throws, so the base display is always disposed.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
