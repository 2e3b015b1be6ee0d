using System;
using System.Collections.Generic;
using System.Drawing;

using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.DisplayUtils;

namespace PRIRORA.USBTiles {
    public class MenuTileBitmapDisplayControl : SharedValueLegendTileBitmapDisplayControl, IMenuTileBitmapDisplayControl {
        // left of the name and value texts
        private readonly int textLeft;
        // top of the name text
        private readonly int nameTop;
        // top of the value text
        private readonly int valueTop;
        // width of the name and value texts
        private readonly int textWidth;
        // height of the value region
        private readonly int valueRegionHeight;
        // height of the name and value texts
        private readonly int textHeight;

        private const int labelPadding = 1;
        private const int labelPaddingCount = 2;

        // left of the bottom right button label
        private readonly int rightLabelLeft;
        // top of the bottom button labels
        private readonly int bottomLabelTop;
        // width of each bottom button label
        private readonly int halfLabelWidth;
        // height of the button labels
        private readonly int labelHeight;
        private const TileBitmapDisplayFonts.FontList nameFont = TileBitmapDisplayFonts.FontList.Medium;
        private const TileBitmapDisplayFonts.FontList labelFont = TileBitmapDisplayFonts.FontList.Small;
        private const TileBitmapDisplayFonts.FontList valueFont = TileBitmapDisplayFonts.FontList.Small | TileBitmapDisplayFonts.FontList.Medium;
        // true if flipped to the fader.
        private bool flippedToFader;
        // true if "Follow Detail" is shown in place of the name and value.
        private bool showFollowDetail;
        // label of the queried path
        private string queriedPathLabel;
        // true if the queried path label replaces the name.
        private bool queryPending;
        private readonly TileBitmapDisplay tileDisplay;
        // left of the left button labels
        private readonly int labelLeft = 1;
        // top of the top button label
        private readonly int topLabelTop = 1;
        // [0] is the fp label, [1] is the legend
        private readonly string[] displayStrings = new string[2];

        /// <summary>
        /// Layout divides the screen into quarters: name in the second, value in the third, with
        /// button labels at the top and bottom edges.
        /// </summary>
        public MenuTileBitmapDisplayControl(Tile tile, string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay, bool showValueOnlyIfMoved = true) : base(name, regularity, regular, index, tileBitmapDisplay) {
            ObserveRecentlyMovedState = showValueOnlyIfMoved;
            textLeft = 0;
            nameTop = tileBitmapDisplay.Bitmap.OneQuarterHeight;
            valueTop = nameTop + tileBitmapDisplay.Bitmap.OneQuarterHeight;
            textWidth = tileBitmapDisplay.Bitmap.Width;
            valueRegionHeight = tileBitmapDisplay.Bitmap.HalfHeight;
            textHeight = tileBitmapDisplay.Bitmap.OneQuarterHeight;
            // Labels are two pixels shorter than a quarter so the bottom labels sit flush with the
            // bottom edge.
            labelHeight = tileBitmapDisplay.Bitmap.OneQuarterHeight - 2;
            // Each bottom label gets half the width less two pixels, which leaves a gap between
            // the left and right labels.
            halfLabelWidth = tileBitmapDisplay.Bitmap.HalfWidth - 1 - 1;
            rightLabelLeft = tileBitmapDisplay.Bitmap.HalfWidth + 1;
            bottomLabelTop = tileBitmapDisplay.Bitmap.Height - labelHeight;
            tileDisplay = tileBitmapDisplay;
            //hookup all the assigners in this group.
            EventAssignerControl eaController = new EventAssignerControl(name + ".FlipToFader", regularity, regular, index);
            eaController.DisplayChanged += OnFlipToFaderChanged;
            // Each assigner is subscribed and added to the tile.
            tile.AddControl(eaController);

            eaController = new EventAssignerControl(name + ".ShowFollowDetail", regularity, regular, index);
            eaController.DisplayChanged += OnShowFollowDetailChanged;
            tile.AddControl(eaController);

            eaController = new EventAssignerControl(name + ".QueriedPathLabel", regularity, regular, index);
            eaController.DisplayChanged += OnQueriedPathLabelChanged;
            tile.AddControl(eaController);

            eaController = new EventAssignerControl(name + ".QueryState", regularity, regular, index);
            eaController.DisplayChanged += OnQueryStateChanged;
            tile.AddControl(eaController);

            // add this control to the tile's list
            tile.AddControl(this);
        }

        private void OnQueryStateChanged(object sender, ValueEventArgs e) {
            if (!(e is LedValueEventArgs args)) {
                return;
            }
            // Any LED state other than Off counts as a pending query, so the queried path label
            // replaces the name.
            queryPending = !(args.LedStatus == LedStatus.Off);
            Redraw();
        }

        private void OnQueriedPathLabelChanged(object sender, ValueEventArgs e) {
            if (!(e is TextValueEventArgs args)) {
                return;
            }
            // The "Q " prefix marks the name line as a queried path rather than the fp label.
            queriedPathLabel = $"Q {args.TxtValue}";
            Redraw();
        }

        private void OnShowFollowDetailChanged(object sender, ValueEventArgs e) {
            if (!(e is LedValueEventArgs args)) {
                return;
            }
            showFollowDetail = args.LedStatus == LedStatus.On;
            Redraw();
        }

        /// <summary>
        /// Always draws the legend, without the check the base class would make.
        /// </summary>
        protected override void CheckAndDrawLegend(PrepareEventArgs args) {
            DrawLegend(args);
        }

        public void DisplayFlippedLegend(PrepareEventArgs args) {
            // don't save again if the data is identical
            if (LastLegendPrepareEventArgs == null || !LastLegendPrepareEventArgs.Equals(args)) {
                // make a copy of args because it gets reused by the caller, and we want to run the compare at the next call
                LastLegendPrepareEventArgs = (PrepareEventArgs)((AssignerArgs)args).Clone();
            }
            // While not flipped the copy is stored but not drawn; it becomes visible after a flip
            // redraws.
            if (flippedToFader) {
                DrawLegend(args);
            }
        }
        /// <summary>
        /// An empty or missing legend list clears the value text; otherwise the longest legend that
        /// fits in the value line is used.
        /// </summary>
        protected override void DrawLegend(PrepareEventArgs args) {
            if (args.Legends == null || args.Legends.Length < 1) {
                displayStrings[1] = null;
            } else {
                displayStrings[1] = FindStringToFit(new List<string>(args.Legends), textLeft, valueTop, textWidth, textHeight, TileBitmapDisplayFonts.FontList.Medium, true);
            }
            // Redraws only the value line, so the name line is left as it is.
            Redraw(false, true);
        }

        protected override void DrawValueString(string valueString) {
            TileBitmap tile = BitmapDisplay.Bitmap;
            // The bitmap may not exist yet when values arrive early; drawing is skipped until it
            // does.
            if (tile == null) {
                // not yet created.
                return;
            }
            tile.DrawString(displayStrings[0], textLeft, nameTop, textWidth, textHeight, TileBitmapDisplayFonts.FontList.Medium, true, StringAlignment.Center, StringAlignment.Center, true, reverseImage: false, StickyProtoclValues: false);
            // While flipped to the fader the value is drawn inverted.
            tile.DrawString(valueString, textLeft, valueTop, textWidth, textHeight, TileBitmapDisplayFonts.FontList.Small | TileBitmapDisplayFonts.FontList.Medium, false, StringAlignment.Center, StringAlignment.Center, true, flippedToFader, StickyProtoclValues: false);
            BitmapDisplay.Send();
        }

        // called by a FPLabelAssignerControl to notify this control of the fp's label.
        public void DisplayFPLabel(ValueEventArgs args) {
            // A string list picks the form that fits the name line; plain text is used as given;
            // any other type clears the name.
            if (args is StringListValueEventArgs) {
                displayStrings[0] = FindStringToFit(new List<string>(((StringListValueEventArgs)args).StringListValue), textLeft, nameTop, textWidth, textHeight, TileBitmapDisplayFonts.FontList.Medium, true);
            } else if (args is TextValueEventArgs) {
                displayStrings[0] = ((TextValueEventArgs)args).TxtValue;
            } else {
                displayStrings[0] = null;
            }
            // Redraws only the name line.
            Redraw(true, false);
        }

        // called by FPButtonLabelAssignerControl to notify this control of a function button's label
        public void DisplayButtonLabel(FPButtonLabelAssignerControl.Location location, ValueEventArgs args) {
            // the location determines where on the button to place the text.
            int curX, curY, availWidth;
            StringAlignment labelAlignment;
            switch (location) {
                // The top label spans the whole width; the bottom two share it, left aligned near
                // and right aligned far.
                case FPButtonLabelAssignerControl.Location.TopLeft:
                    curX = labelLeft;
                    curY = topLabelTop;
                    availWidth = tileDisplay.BitmapWidth;
                    labelAlignment = StringAlignment.Near;
                    break;
                case FPButtonLabelAssignerControl.Location.BottomLeft:
                    curX = labelLeft;
                    curY = bottomLabelTop;
                    availWidth = halfLabelWidth;
                    labelAlignment = StringAlignment.Near;
                    break;
                case FPButtonLabelAssignerControl.Location.BottomRight:
                    curX = rightLabelLeft;
                    curY = bottomLabelTop;
                    availWidth = halfLabelWidth;
                    labelAlignment = StringAlignment.Far;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(location));
            }
            string lblText;
            // While "Follow Detail" is shown the button labels are blanked.
            if (showFollowDetail) {
                lblText = null;
            } else {
                TextValueEventArgs textArgs = args as TextValueEventArgs;
                StringListValueEventArgs slArgs;
                if (textArgs != null) {
                    lblText = textArgs.TxtValue;
                } else if ((slArgs = args as StringListValueEventArgs) != null) {
                    List<string> stringList = slArgs.StringListValue;
                    if (stringList == null || stringList.Count < 1) {
                        lblText = null;
                    } else {
                        lblText = FindStringToFit(new List<string>(stringList), curX, curY, availWidth, labelHeight, TileBitmapDisplayFonts.FontList.Small, false);
                    }
                } else {
                    // A value type that is neither text nor a string list is shown as "---".
                    lblText = "---";
                }
            }

            BitmapDisplay.Bitmap.DrawString(lblText, curX, curY, availWidth, labelHeight, TileBitmapDisplayFonts.FontList.Small, false, labelAlignment, StringAlignment.Center, true, reverseImage: false, StickyProtoclValues: false);
            // paint bitmap
            BitmapDisplay.Send();
        }

        private void OnFlipToFaderChanged(object sender, ValueEventArgs e) {
            if (!(e is LedValueEventArgs args)) {
                return;
            }
            // LED On means flipped to the fader; redrawing only on a real change avoids repeated
            // sends.
            bool bToClientMode = args.LedStatus == LedStatus.On;
            if (bToClientMode != flippedToFader) {
                // a change in Fader state
                flippedToFader = bToClientMode;
                Redraw();
            }
        }


        private void Redraw(bool drawName = true, bool drawValue = true) {
            string fp_label, val_str;
            // Follow Detail replaces both lines; a pending query then overrides the name line on
            // top of that.
            fp_label = showFollowDetail ? "Follow" : displayStrings[0];
            val_str = showFollowDetail ? "Detail" : displayStrings[1];

            fp_label = queryPending ? queriedPathLabel : fp_label;

            if (drawName) {
                BitmapDisplay.Bitmap.DrawString(fp_label, textLeft, nameTop, textWidth, textHeight, TileBitmapDisplayFonts.FontList.Medium, true, StringAlignment.Center, StringAlignment.Center, true, reverseImage: false, StickyProtoclValues: false);
            }
            if (drawValue) {
                BitmapDisplay.Bitmap.DrawString(val_str, textLeft, valueTop, textWidth, textHeight, TileBitmapDisplayFonts.FontList.Medium, true, StringAlignment.Center, StringAlignment.Center, true, flippedToFader, StickyProtoclValues: false);
            }
            // paint bitmap
            BitmapDisplay.Send();
        }
    }
}
