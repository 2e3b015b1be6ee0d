/*
 * Drives a softkey OLED bitmap split into horizontal bands sized from the bitmap's quarter-height
 * values. The encoder label goes in the band starting at OneQuarterHeight, the assigned value
 * string in the band starting at HalfHeight, and the switch label in the band starting at
 * ThreeQuarterHeight. The constructor creates two event controls, named with ".EncoderLabel" and
 * ".SwitchLabel" suffixes, and registers them on the parent tile. Each control's Prepare sets a
 * flag that gates its Display handler. Display handlers turn text or string-list values into a
 * candidate list, and FindStringToFit picks the entry drawn into that band.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.DisplayUtils;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.TileBitmapDisplayFonts;
using Tile = PRIRORA.USBTiles.Tile;

namespace USBTiles.Broadcast
{
    class BroadcastSoftkeyOledBitmapDisplayControl : TileBitmapDisplayControl, IDisplaysLegendOrValue 
    {
        /// <summary>
        /// Value-string band; its Y, width and height are read from the bitmap in the constructor,
        /// so these readonly fields can only be set there.
        /// </summary>
        protected readonly int sImgX1 = 0;
        protected readonly int sImgY1;
        protected readonly int sImgWidth;
        protected readonly int sImgHeight;
        protected readonly FontList sImgFont = FontList.LargeFontBold;

        protected readonly int enumLblX1 = 0;
        protected readonly int enumLblY;
        protected readonly int enumLblWidth;
        protected readonly int enumLblHeight;
        protected readonly FontList enumLblFont = FontList.LargeFontBold;

        protected readonly int lvlLblX1 = 0;
        protected readonly int lvlLblY;
        protected readonly int lvlLblWidth;
        protected readonly int lvlLblHeight;
        protected readonly FontList lvlLblFont = FontList.LargeFontBold;


        private List<string> m_encoderString;
        private List<string> m_switchString;
        private static readonly SeverityTraceSource debugger = new SeverityTraceSource("BroadcastSoftkeyOledBitmapDisplayControl");
        private bool m_usesEncoderLabel;
        private bool m_usesSwitchLabel;

        public BroadcastSoftkeyOledBitmapDisplayControl(Tile parent, string name, AssignerRegularity regularity, int fileType, int uniqueMapID, TileBitmapDisplay tileBitmapDisplay)
            : base(name, regularity, fileType, uniqueMapID, tileBitmapDisplay)
        {
            // With OneQuarterHeight 16 and HalfHeight 32, for example, the value band covers rows
            // 32..47, the encoder band rows 16..31 and the switch band rows 48..63.
            sImgY1 = tileBitmapDisplay.Bitmap.HalfHeight;
            sImgWidth = tileBitmapDisplay.Bitmap.Width;
            sImgHeight = tileBitmapDisplay.Bitmap.OneQuarterHeight;

            enumLblY = tileBitmapDisplay.Bitmap.OneQuarterHeight;
            enumLblWidth = tileBitmapDisplay.Bitmap.Width;
            enumLblHeight = tileBitmapDisplay.Bitmap.OneQuarterHeight

;

            lvlLblY = tileBitmapDisplay.Bitmap.ThreeQuarterHeight;
            lvlLblWidth = tileBitmapDisplay.Bitmap.Width;
            lvlLblHeight = tileBitmapDisplay.Bitmap.OneQuarterHeight

;

            // Both label controls share this control's regularity, file type and map ID and differ
            // only by name suffix; adding them to the parent lets them receive their own Prepare
            // and Display events.
            EventAssignerControl EncoderControl = new EventAssignerControl(name + ".EncoderLabel", regularity, fileType, uniqueMapID);
            EncoderControl.PrepareChanged += EncoderControl_PrepareChanged;

            EncoderControl.DisplayChanged += EncoderControl_DisplayChanged;
            parent.AddControl(EncoderControl);

            EventAssignerControl SwitchControl = new EventAssignerControl(name + ".SwitchLabel", regularity, fileType, uniqueMapID);
            SwitchControl.PrepareChanged += SwitchControl_PrepareChanged;
            SwitchControl.DisplayChanged += SwitchControl_DisplayChanged;

            parent.AddControl(SwitchControl);
        }

        #region IDisplaysLegendOrValue Members
        /// <summary>
        /// An invalid prepare blanks the value band at once. A valid prepare draws nothing until
        /// DisplayValue supplies a string.
        /// </summary>
        void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs e)
        {
            if (e.OutputValid != OutputValidity.Valid)
            {
                DrawString(string.Empty);
            }
        }

        /// <summary>
        /// Draws only when the passed prepare arguments are valid; the full display string comes
        /// from the generator using both the value and the prepare arguments.
        /// </summary>
        void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs, bool flush)
        {
            if (prepareEventArgs.OutputValid == OutputValidity.Valid)
            {
                DrawString(valueDisplayStringGenerator.FullDisplayString(valueEventArgs, prepareEventArgs));
            }
        }
        #endregion

        /// <summary>
        /// Writes into the value band, centred both ways, then sends the bitmap so the change
        /// reaches the tile.
        /// </summary>
        void DrawString(string output)
        {
            BitmapDisplay.Bitmap.DrawString(output, sImgX1, sImgY1, sImgWidth, sImgHeight, sImgFont, false, StringAlignment.Center, StringAlignment.Center, true, false, false);
            BitmapDisplay.Send();
        }

        /// <summary>
        /// Encoder Label Events
        /// </summary>
        void EncoderControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // A valid prepare only enables the handler below and leaves the band as it is. An
            // invalid prepare clears the stored list and redraws, which blanks the encoder band.
            m_usesEncoderLabel = e.OutputValid == OutputValidity.Valid;
            if (!m_usesEncoderLabel)
            {
                m_encoderString = null;
                EncoderDisplayString();
            }
        }

        void EncoderControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Values arriving while the flag is false are ignored. A single text value is wrapped
            // as a one-entry list so both value kinds go through FindStringToFit. Any other
            // argument type clears the list and traces an error. The redraw then shows an empty
            // band.
            if (m_usesEncoderLabel)
            {
                TextValueEventArgs TextValueEventArgs = e as TextValueEventArgs;
                StringListValueEventArgs StringListValueEventArgs = e as StringListValueEventArgs;
                if (TextValueEventArgs != null)
                {
                    m_encoderString = new List<string>() { TextValueEventArgs.TxtValue };
                }
                else if (StringListValueEventArgs != null)
                {
                    m_encoderString = StringListValueEventArgs.StringListValue;
                }
                else
                {
                    m_encoderString = null;
                    debugger.TraceEvent(TraceEventType.Error, 0, "DisplayEncoderLabel can't display value of type {0}.", e.GetType());
                }
                EncoderDisplayString();
            }
        }

        void EncoderDisplayString()
        {
            // A null list draws string.Empty, blanking the band. Otherwise FindStringToFit chooses
            // an entry from the list against the band's size and font.
            string encoderString = m_encoderString != null ? FindStringToFit(m_encoderString, enumLblX1, enumLblY, enumLblWidth, enumLblHeight, enumLblFont, true) : string.Empty;
            BitmapDisplay.Bitmap.DrawString(encoderString, enumLblX1, enumLblY, enumLblWidth, enumLblHeight, enumLblFont, true, StringAlignment.Center, StringAlignment.Center, true, false, false);
            BitmapDisplay.Send();
        }

        /// <summary>
        /// Switch Label Events
        /// </summary>
        void SwitchControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Mirrors the encoder prepare handler for the switch band at ThreeQuarterHeight:
            // invalid output clears the list and blanks the band.
            m_usesSwitchLabel = e.OutputValid == OutputValidity.Valid;
            if (!m_usesSwitchLabel)
            {
                m_switchString = null;
                SwitchDisplayString();
            }
        }

        void SwitchControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Same conversion as the encoder handler: text becomes a one-entry list, a string list
            // is used as given, and any other type clears the band and traces an error.
            if (m_usesSwitchLabel)
            {
                TextValueEventArgs TextValueEventArgs = e as TextValueEventArgs;
                StringListValueEventArgs StringListValueEventArgs = e as StringListValueEventArgs;
                if (TextValueEventArgs != null)
                {
                    m_switchString = new List<string>() { TextValueEventArgs.TxtValue };
                }
                else if (StringListValueEventArgs != null)
                {
                    m_switchString = StringListValueEventArgs.StringListValue;
                }
                else
                {
                    m_switchString = null;
                    debugger.TraceEvent(TraceEventType.Error, 0, "DisplaySwitchLabel can't display value of type {0}.", e.GetType());
                }
                SwitchDisplayString();
            }
        }

        void SwitchDisplayString()
        {
            // Null list gives an empty string; otherwise the fitted entry is drawn centred in the
            // switch band and sent.
            string switchString = m_switchString != null ? FindStringToFit(m_switchString, lvlLblX1, lvlLblY, lvlLblWidth, lvlLblHeight, lvlLblFont, true) : string.Empty;
            BitmapDisplay.Bitmap.DrawString(switchString, lvlLblX1, lvlLblY, lvlLblWidth, lvlLblHeight, lvlLblFont, true, StringAlignment.Center, StringAlignment.Center, true, false, false);
            BitmapDisplay.Send();
        }
    }
}
