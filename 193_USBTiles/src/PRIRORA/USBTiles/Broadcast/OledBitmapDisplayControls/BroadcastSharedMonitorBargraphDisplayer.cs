/*
 * Draws a gain bargraph and a centred text legend into two fixed rectangles of a shared OLED
 * bitmap. The most recent prepare event with a changed value builds a law that maps real values
 * onto bar pixels. Each real value is mapped through that law to redraw the bar, and then the
 * legend is redrawn. The legend shows the formatted value when the local surface id appears in the
 * prepare event's TouchedBy list, and otherwise a label or the longest legend. The surface id is
 * cached from the network manager, and every draw ends with Send.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.USBTiles.TileBitmapDisplayFonts;
using System;
using System.Drawing;

namespace PRIRORA.USBTiles.Broadcast.OledBitmapDisplayControls
{
    public class BroadcastSharedMonitorBargraphDisplayer : IDisplaysLegendOrValue
    {
        private readonly int _startX;
        private readonly int _startY;
        private readonly int _width;
        private readonly int _height;
        private readonly int _legendX;
        private readonly int _legendY;
        private readonly int _legendWidth;
        private readonly int _legendHeight;

        /// <summary>
        /// Maps real values to bar positions from 0 to _width - 1; it is rebuilt whenever a
        /// different prepare event arrives.
        /// </summary>
        protected ILaw m_law;

        /// <summary>
        /// Bar pixel where the value 0 falls, or null when the prepare event's travel range
        /// excludes zero.
        /// </summary>
        protected int? m_zeroPos;

        private string _longestLegend;
        private string _legendLabel;
        private string _calVal;

        /// <summary>
        /// Holds the last id reported by the network manager and is refreshed on each
        /// SurfaceIdChanged event.
        /// </summary>
        private SurfaceId? _localSurface;
        private PrepareEventArgs _subscribedPrepareEvent;
        private readonly BroadcastSharedMonitorOledBitmapDisplayControl _bitmapDisplay;
        private bool _usingLocalAddress;

        public BroadcastSharedMonitorBargraphDisplayer(BroadcastSharedMonitorOledBitmapDisplayControl bitmapDisplay,
                                                       Rectangle barGraphPosition, Rectangle legendPosition)
        {
            _bitmapDisplay = bitmapDisplay;
            _startX = barGraphPosition.X;
            _startY = barGraphPosition.Y;
            _width = barGraphPosition.Width;
            _height = barGraphPosition.Height;
            _legendX = legendPosition.X;
            _legendY = legendPosition.Y;
            _legendWidth = legendPosition.Width;
            _legendHeight = legendPosition.Height;

            NetworkConnectionManager.Instance.SurfaceIdChanged += On_SurfaceId_changed;
            // Called once directly so the id is cached before the first prepare event is checked
            // against it.
            On_SurfaceId_changed();
        }

        public void LegendLabelCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Only text updates change the label; any other event args are ignored.
            if (!(e is TextValueEventArgs tvea)) return;

            _legendLabel = tvea.TxtValue;
            DisplayMessage();
        }

        private void On_SurfaceId_changed(object sender = null, EventArgs e = null)
        {
            _localSurface = NetworkConnectionManager.Instance.GetSurfaceId();
        }

        public void DisplayPrepareData(PrepareEventArgs args)
        {
            if (args is RealPrepareEventArgs rpea)
            {
                var tba = args.TouchedBy;

                // For example, if the local surface is 3 and TouchedBy contains 3, the legend area
                // shows the value string instead of the legend.
                var addressUsed = _localSurface != null && tba != null && tba.Contains((short) _localSurface.Value);
                _usingLocalAddress = addressUsed;

                _longestLegend = rpea.LongestLegend();

                //When a knob comes across into a new tile, we see a prepare event pop left before we see a generate, so
                //we better not step on the bitmap state laid down by the latest generate, or we may not see the update.
                DisplayMessage();
            }
        }

        public void DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args,
                                 PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            if (lastPrepareArgs != null)
            {
                // The law is rebuilt only when the prepare args differ from the stored ones.
                if (!lastPrepareArgs.Equals(_subscribedPrepareEvent)) SubscribeToPrepareEvent(lastPrepareArgs);
            }

            // Nothing is drawn until a prepare event with Good output validity has been stored.
            if (_subscribedPrepareEvent == null || _subscribedPrepareEvent.OutputValid != OutputValidity.Good) return;

            if (!(args is RealValueEventArgs rvea)) return;

            // adjust the value received into the context of how the indicator is configured
            var pos = (int) m_law.FunctionToControl(rvea.RealValue);

            // Get the display bitmap
            var handler = _bitmapDisplay.GetBitmapDisplay();

            // Clear the area
            handler.Bitmap.ClearArea(_startX, _startY, _width, _height);

            // Draw the Bargraph
            handler.Bitmap.DrawGainBar(pos, m_zeroPos, _startX, _startY, _width, _height);

            // Make the changes live
            handler.Send();

            // The bar has already been sent, so the new value text goes out in a second Send from
            // DisplayMessage.
            _calVal = valueDisplayStringGenerator.FullDisplayString(rvea, lastPrepareArgs);

            DisplayMessage();
        }

        private void SubscribeToPrepareEvent(PrepareEventArgs pea)
        {
            if (pea == null) return;

            // A clone is stored instead of the caller's instance. The tiling is rebuilt even when
            // the args are equal.
            if (_subscribedPrepareEvent == null || !_subscribedPrepareEvent.Equals(pea))
                _subscribedPrepareEvent = (PrepareEventArgs) pea.Clone();

            ConstructTiling();
        }

        private void ConstructTiling()
        {
            m_zeroPos = null; // always start with this in a known state
            // With a bar width of 64, the law's control range is 0 to 63.
            m_law = LawBuilder.MakeMeALaw(_subscribedPrepareEvent, _width - 1, 0, 0.25, false, null);
            // For example, with travel from -10 to 10, zero lies inside the range and gets a
            // pixel. With travel from 0 to 10 it also qualifies, but with travel from 1 to 10
            // m_zeroPos stays null.
            if (_subscribedPrepareEvent is RealPrepareEventArgs rpea && rpea.TravelMin <= 0 && rpea.TravelMax >= 0) m_zeroPos = (int) m_law.FunctionToControl(0);
        }

        private void DisplayMessage()
        {
            var handler = _bitmapDisplay.GetBitmapDisplay();
            // A null or empty label falls back to the longest legend from the last prepare event.
            var forceWide = string.IsNullOrEmpty(_legendLabel)
                                ? _longestLegend
                                : _legendLabel;
            // _calVal stays null until the first DisplayValue call that gets past its checks.
            var fit = _usingLocalAddress ? _calVal : forceWide;
            handler.Bitmap.DrawString(fit,
                                      _legendX, _legendY,
                                      _legendWidth, _legendHeight,
                                      FontList.Font_11PtComic, false,
                                      StringAlignment.Center,
                                      StringAlignment.Center,
                                      true, false);

            handler.Send();
        }
    }
}
