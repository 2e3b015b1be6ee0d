 /*
  * Draws a cue navigator on a tile bitmap as up to three stacked rows: the cue before the selected
  * one, the selected cue and the cue after it. Display sends cue navigator events to the private
  * drawing method and passes every other event to the base control. AddCueNameToList turns each
  * cue into a CueDisplayItem whose text, font and inversion show whether it is selected, loaded on
  * the hardware, modified or flashing in preview. The rows then get equal heights taken from the
  * shared static display.
  */
 using System.Collections.Generic;
using System.Drawing;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class AutomationTileBitmapDisplayControl : TileBitmapDisplayControl
    {
        /// <summary>
        /// One row to draw: its text, its font, how many end characters the drawing call keeps, and
        /// whether colours are inverted. ToString returns the text.
        /// </summary>
        private class CueDisplayItem
        {
            private readonly string _displayName;
            private readonly TileBitmapDisplayFonts.FontList _font;
            private readonly int _endCharsToKeep;
            private readonly bool _invertColour;

            public CueDisplayItem(string displayName, int endCharsToKeep = 0, bool invertColour = false)
            {
                _displayName = displayName;
                _font = TileBitmapDisplayFonts.FontList.Medium;
                _endCharsToKeep = endCharsToKeep;
                _invertColour = invertColour;
            }

            public CueDisplayItem(string displayName, TileBitmapDisplayFonts.FontList font, int endCharsToKeep = 0, bool invertColour = false)
            {
                _displayName = displayName;
                _font = font;
                _endCharsToKeep = endCharsToKeep;
                _invertColour = invertColour;
            }

            public string DisplayName => _displayName;
            public TileBitmapDisplayFonts.FontList Font => _font;
            public int EndCharsToKeep => _endCharsToKeep;
            public bool InvertColour => _invertColour;

            public override string ToString()
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// This field is static, so all instances share it and each constructor call replaces it.
        /// Row width and height are read from it, not from the per-instance BitmapDisplay.
        /// </summary>
        private static TileBitmapDisplay s_tileBitmapDisplay;

        public AutomationTileBitmapDisplayControl(string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay)
            : base(name, regularity, regular, index, tileBitmapDisplay)
        {
            s_tileBitmapDisplay = tileBitmapDisplay;
        }

        /// <summary>
        /// Only CueNavigatorValueEventArgs get the cue list layout. Any other event, null included,
        /// goes to base.Display, and this method sends nothing itself.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            if (!(e is CueNavigatorValueEventArgs cueNavigatorValueEventArgs))
            {
                base.Display(e);
                return;
            }
            Display(cueNavigatorValueEventArgs);
            BitmapDisplay.Send();
        }

        /// <summary>
        /// Appends one row for cueEvent. The first matching case wins: selected but not hardware
        /// loaded, then hardware loaded (which also covers a cue that is both selected and loaded),
        /// then every other cue. In each case a flashing cue gets square brackets.
        /// </summary>
        private static void AddCueNameToList(List<CueDisplayItem> list, int selectedCueId, int hardwareLoadedCueId, CueValueEventArgs cueEvent, bool cueHasChanges, bool previewMode, int currentPreviewCueId)
        {
            // A cue flashes only while preview mode is active and it is the preview active cue.
            var flashCurrentCue = previewMode && cueEvent.UniqueId == currentPreviewCueId;

            if (cueEvent.UniqueId == selectedCueId && cueEvent.UniqueId != hardwareLoadedCueId)
            {
                // Surround the selected cue with '-' if it is not the current cue. Highlight if current cue is being flashed in preview.
                if (!flashCurrentCue)
                {
                    // Cue 3 with scene Intro gives "-3 Intro-", with one end character to keep.
                    // When flashing, it gives "-[3 Intro]-" in MediumBold.
                    list.Add(new CueDisplayItem($"-{cueEvent.CueNumber} {cueEvent.SceneName}-", 1));
                }
                else
                {
                    list.Add(new CueDisplayItem($"-[{cueEvent.CueNumber} {cueEvent.SceneName}]-", TileBitmapDisplayFonts.FontList.MediumBold, 1));
                }
            }
            else if (cueEvent.UniqueId == hardwareLoadedCueId)
            {
                // Highlight the hardware loaded cue in bold. Add '♦' between cue number and scene name if it has changes.
                var modified = cueHasChanges ? '♦' : ' ';

                // When flashing, if both the hardware loaded cue and selected cue are the same, add '-' to the begining and end of the cue display string
                if (!flashCurrentCue)
                {
                    // The hardware-loaded cue is always bold. Its colours are inverted whenever
                    // preview mode is active, whether it is flashing or not.
                    list.Add(new CueDisplayItem(cueEvent.CueNumber + modified + cueEvent.SceneName, TileBitmapDisplayFonts.FontList.MediumBold, 0, previewMode));
                }
                else
                {
                    // Cue to replace currently loaded cue in preview mode, highlight
                    if (cueEvent.UniqueId == selectedCueId)
                    {
                        // A cue that is loaded, selected, flashing and has changes becomes
                        // "-[3♦Intro]-".
                        list.Add(new CueDisplayItem($"-[{cueEvent.CueNumber}{modified}{cueEvent.SceneName}]-", TileBitmapDisplayFonts.FontList.MediumBold, 0, previewMode));
                    }
                    else
                    {
                        list.Add(new CueDisplayItem($"[{cueEvent.CueNumber}{modified}{cueEvent.SceneName}]", TileBitmapDisplayFonts.FontList.MediumBold, 0, previewMode));
                    }
                }
            }
            else
            {
                // All other cues are highlighted with brackets only when flashed in preview
                if (!flashCurrentCue)
                {
                    list.Add(new CueDisplayItem($"{cueEvent.CueNumber} {cueEvent.SceneName}"));
                }
                else
                {
                    list.Add(new CueDisplayItem($"[{cueEvent.CueNumber} {cueEvent.SceneName}]"));
                }
            }
        }

        /// <summary>
        /// Clears the bitmap, builds the rows and draws them without sending. The selected cue is
        /// found by a linear search for the first entry whose UniqueId equals SelectedCueId.
        /// </summary>
        private void Display(CueNavigatorValueEventArgs cueArgs)
        {
            BitmapDisplay.Bitmap.ClearScreen();

            var cueNames = new List<CueDisplayItem>();
            var selectedCueIndex = -1;
            for (var i = 0; i < cueArgs.CueList.Count; i++)
            {
                if (cueArgs.SelectedCueId != cueArgs.CueList[i].UniqueId) continue;
                selectedCueIndex = i;
                break;
            }

            // When the selected cue is not in the list, a single Error row replaces the three-row
            // layout.
            if (selectedCueIndex >= 0)
            {
                // The helper's result is passed as the cue event. A null result gives a dashed
                // placeholder row, which keeps the selected cue in the middle row.
                var prevCueIndex = CueNavigatorValueEventArgsHelper.GetPreviousCue(cueArgs, selectedCueIndex);
                if (prevCueIndex != null)
                {
                    AddCueNameToList(cueNames, cueArgs.SelectedCueId, cueArgs.CurrentCueId, prevCueIndex, cueArgs.CurrentHasChanges, cueArgs.PreviewModeActive, cueArgs.PreviewActiveCueId);
                }
                else
                {
                    cueNames.Add(new CueDisplayItem("--------"));
                }

                AddCueNameToList(cueNames, cueArgs.SelectedCueId, cueArgs.CurrentCueId, cueArgs.CueList[selectedCueIndex], cueArgs.CurrentHasChanges, cueArgs.PreviewModeActive, cueArgs.PreviewActiveCueId);

                var nextCueIndex = CueNavigatorValueEventArgsHelper.GetNextCue(cueArgs, selectedCueIndex);
                if (nextCueIndex != null)
                {
                    AddCueNameToList(cueNames, cueArgs.SelectedCueId, cueArgs.CurrentCueId, nextCueIndex, cueArgs.CurrentHasChanges, cueArgs.PreviewModeActive, cueArgs.PreviewActiveCueId);
                }
                else
                {
                    cueNames.Add(new CueDisplayItem("--------"));
                }
            }
            else
            {
                cueNames.Add(new CueDisplayItem("Error"));
            }

            // Integer division by the row count, which is 3 or 1 here and never 0. A 64 pixel
            // display gives three rows of 21 pixels each, leaving the bottom pixel row blank.
            var itemHeight = s_tileBitmapDisplay.BitmapHeight / cueNames.Count;

            var itemY = 0;
            foreach (var cueName in cueNames)
            {
                // Each row spans the full display width from x 0, using the item's font, end
                // characters to keep and inversion.
                BitmapDisplay.Bitmap.DrawStringWithFixedEndChars(cueName.DisplayName, cueName.EndCharsToKeep, 0, itemY, s_tileBitmapDisplay.BitmapWidth, itemHeight, cueName.Font, false, cueName.InvertColour);
                itemY += itemHeight;
            }
        }
    }
}
