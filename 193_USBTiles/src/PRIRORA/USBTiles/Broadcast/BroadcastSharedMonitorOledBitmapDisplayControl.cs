/*
 * Lays out a tile bitmap as two stacked bargraph displayers, a misc one on top and a main one
 * below, separated by a two-pixel horizontal rule. The constructor builds each displayer from a
 * label rectangle and a status rectangle taken from fixed pixel constants. It passes itself to
 * each displayer. A label event control's DisplayChanged is routed to the main displayer's
 * handler. The divider is drawn and sent to the display once, at construction.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.AssignerControls;
using System.Drawing;
using PRIRORA.NetworkTypes;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.Broadcast.OledBitmapDisplayControls;

namespace PRIRORA.USBTiles.Broadcast
{
    public class BroadcastSharedMonitorOledBitmapDisplayControl : TileBitmapDisplayControl
    {
        private BroadcastSharedMonitorBargraphDisplayer m_MiscLegend;
        private BroadcastSharedMonitorBargraphDisplayer m_MainLegend;
        /// <summary>
        /// Misc geometry: the label at (2,2) sized 92x6 covers rows 2..7, and the status area at
        /// (0,12) sized 94x10 covers rows 12..21, ending above the divider rows 24 and 25.
        /// </summary>
        private readonly int miscLegendX1 = 2;
        private readonly int miscLegendY1 = 2;
        private readonly int miscLegendWidth = 92;
        private readonly int miscLegendHeight = 6;
        private readonly int miscLegendX2 = 0;
        private readonly int miscLegendY2 = 12;
        private readonly int miscLegendWidth2 = 94;
        private readonly int miscLegendHeight2 = 10;

        /// <summary>
        /// Main geometry: the label at (2,29) sized 92x6 covers rows 29..34, and the status area at
        /// (0,38) sized 94x26 covers rows 38..63, below the divider.
        /// </summary>
        private readonly int mainLegendX1 = 2;
        private readonly int mainLegendY1 = 29;
        private readonly int mainLegendWidth = 92;
        private readonly int mainLegendHeight = 6;
        private readonly int mainLegendX2 = 0;
        private readonly int mainLegendY2 = 38;
        private readonly int mainLegendWidth2 = 94;
        private readonly int mainLegendHeight2 = 26;

        public BroadcastSharedMonitorOledBitmapDisplayControl(string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay)
            : base(name, regularity, regular, index, tileBitmapDisplay)
        {
            Rectangle miscLabel = new Rectangle(miscLegendX1, miscLegendY1, miscLegendWidth, miscLegendHeight);
            Rectangle miscLabelStatus = new Rectangle(miscLegendX2, miscLegendY2, miscLegendWidth2, miscLegendHeight2);
            MiscLegend = new BroadcastSharedMonitorBargraphDisplayer(this, miscLabel, miscLabelStatus);

            Rectangle mainLabel = new Rectangle(mainLegendX1, mainLegendY1, mainLegendWidth, mainLegendHeight);
            Rectangle mainLabelStatus = new Rectangle(mainLegendX2, mainLegendY2, mainLegendWidth2, mainLegendHeight2);
            MainLegend = new BroadcastSharedMonitorBargraphDisplayer(this, mainLabel, mainLabelStatus);

            EventAssignerControl eventAssignerControl = new EventAssignerControl(name + ".Label", AssignerRegularity.Constant, 0, 0);
            // MainLegend is assigned above before this subscription; subscribing first would read
            // a null MainLegend and throw.
            eventAssignerControl.DisplayChanged += MainLegend.LegendLabelCtrl_DisplayChanged;
            DrawDivider();
        }

        public BroadcastSharedMonitorBargraphDisplayer MiscLegend
        {
            get { return m_MiscLegend; }
            protected set { m_MiscLegend = value; }
        }

        public BroadcastSharedMonitorBargraphDisplayer MainLegend
        {
            get { return m_MainLegend; }
            protected set { m_MainLegend = value; }
        }

        /// <summary>
        /// Two one-pixel black lines at rows 24 and 25, from x 2 to 93, form a two-pixel rule
        /// between the misc and main areas; Send pushes the updated bitmap to the tile.
        /// </summary>
        private void DrawDivider()
        {
            BitmapDisplay.Bitmap.DrawLine(Pens.Black, 2, 24, 93, 24);
            BitmapDisplay.Bitmap.DrawLine(Pens.Black, 2, 25, 93, 25);
            BitmapDisplay.Send();
        }

        /// <summary>
        /// Exposes the protected BitmapDisplay to other code in the same assembly.
        /// </summary>
        internal TileBitmapDisplay GetBitmapDisplay()
        {
            return BitmapDisplay;
        }
    }
}
