/*
 * Builds the assigner control and function groups for the quick control labels. The static
 * constructor chooses the control locations once, from Options.HasSeparateChannelViews: five
 * selected-strip and wave tile locations when channel views are separate, otherwise only the
 * channel tile strips location. For each location, BuildControlGroups makes one parent group
 * holding 16 row-indexed strip subgroups of eight controls each. BuildFunctionGroups makes
 * column-indexed function groups, each spanning 16 strips of eight functions, and then a blank
 * group of 16 eight-slot no-function groups.
 */
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.QuickControlLabels.AssignerConfig {
    public class QuickControlLabelGroups : GroupBuilder {
        /// <summary>
        /// Filled once at type initialisation; DefaultControlLocation returns this same list
        /// instance, so a caller that changes it also changes what BuildControlGroups iterates.
        /// </summary>
        private static readonly List<AssignerControlLocation> _controlLocations;

        static QuickControlLabelGroups() {
            // The option is read only once, before the type is first used, so a later change to it
            // does not alter the chosen locations.
            if (Options.Options.HasSeparateChannelViews) {
                _controlLocations = new List<AssignerControlLocation>
                {
                    AssignerControlLocation.ButtonPanelSelectedStripControl,
                    AssignerControlLocation.ButtonPanelSelectedStripFader,
                    AssignerControlLocation.ButtonPanelSelectedStripTouchControl,
                    AssignerControlLocation.ButtonPanelSelectedStripTouchFader,
                    AssignerControlLocation.WaveChanTile
                };
            } else {
                _controlLocations = new List<AssignerControlLocation> { AssignerControlLocation.ButtonPanelChanTileStrips};
            }
            
        }

        public QuickControlLabelGroups()
        {
        }

        public static List<AssignerControlLocation> DefaultControlLocation
        {
            get { return _controlLocations; }
        }

        protected override void BuildControlGroups() {
            foreach (var controlLocation in _controlLocations)
                BuildQuickControlLabelControlGroups(controlLocation);
        }

        protected override void BuildFunctionGroups()
        {
            BuildQuickControlLabelFunctionGroups();
            BuildBlankFunctionGroup();
        }

        #region Control Mapping

        private static void BuildQuickControlLabelControlGroups(AssignerControlLocation controlLocation)
        {
            // Concatenation uses the enum value's name, so every group id built below is prefixed
            // with the location name and a dot.
            var emulatorGroup = controlLocation + ".";
            // The parent group covers all regulars at position 0,0 and gathers the per-strip
            // groups for this location.
            var quickControlGroup = new ControlGroup(emulatorGroup + "QuickControlLabelControls", AssignerRegularity.All, 0, 0, controlLocation);

            // Yields one row specifier per strip, numbered 1 to 16.
            foreach (var stripSpecifier in GetControlGroupSpecifiers(AssignerRegularity.ByRow, minRegular: 1, maxRegular: 16))
            {
                var quickControlStripGroup = new ControlGroup(stripSpecifier.ToControlGroupId(emulatorGroup + "StripQuickControlLabelControls"), controlLocation);

                quickControlGroup.AddControlGroup(quickControlStripGroup);

                // Eight controls per strip, the same count as the functions added per strip in
                // BuildQuickControlLabelFunctionGroups and the slot count of each blank group.
                quickControlStripGroup.AddControl("QuickControlLabelControls.TitleLabel");
                quickControlStripGroup.AddControl("QuickControlLabelControls.EncoderLabel");
                quickControlStripGroup.AddControl("QuickControlLabelControls.TopSwitchLabel");                
                quickControlStripGroup.AddControl("QuickControlLabelControls.Glow");
                quickControlStripGroup.AddControl("QuickControlLabelControls.PathNameLabel");
                quickControlStripGroup.AddControl("QuickControlLabelControls.FaderGainLabel");
                quickControlStripGroup.AddControl("QuickControlLabelControls.FlipToFader");
                quickControlStripGroup.AddControl("QuickControlLabelControls.PathLock");
                
            }
        }
        #endregion Control Mapping

        #region Function Mapping

        private static void BuildQuickControlLabelFunctionGroups()
        {
            foreach (var stripSpecifier in GetFunctionGroupSpecifiers(AssignerRegularity.ByColumn))
            {
                var functionGroup = new FunctionGroup(stripSpecifier.ToFunctionGroupId("QuickControlLabelFunctions"));
                // Maps a column to its first strip number, so regular 1 covers strips 1–16 and
                // regular 2 covers strips 17–32.
                var nStrip = (stripSpecifier.Regular - 1) * 16 + 1;

                for (int i = nStrip; i < nStrip + 16; i++)
                {
                    // Each strip gets its own row-indexed subgroup, keyed by the absolute strip
                    // number i.
                    var stripFFGaGroup = new FunctionGroup("ChanTileFunctionPanelLabelFunctions.Strip", AssignerRegularity.ByRow, i, 0);
                    functionGroup.AddFunctionGroup(stripFFGaGroup);

                    // The six panel label and encoder functions use StripFlipFunctionPanel; the
                    // last two, FlipToFader and IsPathLockedFunc, apply to AllDevices.
                    stripFFGaGroup.AddFunction("ChanTile.StripFP.FPAdaptor.Title",
                        functionLocation: AssignerFunctionLocation.StripFlipFunctionPanel);
                    stripFFGaGroup.AddFunction("ChanTile.StripFP.FPAdaptor.EncoderLabel",
                        functionLocation: AssignerFunctionLocation.StripFlipFunctionPanel);
                    stripFFGaGroup.AddFunction("ChanTile.StripFP.FPAdaptor.TopLeftLabel",
                        functionLocation: AssignerFunctionLocation.StripFlipFunctionPanel);
                    stripFFGaGroup.AddFunction("ChanTile.StripFP.FPAdaptor.Encoder",
                        functionLocation: AssignerFunctionLocation.StripFlipFunctionPanel);
                    
                    stripFFGaGroup.AddFunction("ChanTile.StripFaderFP.FPAdaptor.Title",
                        functionLocation: AssignerFunctionLocation.StripFlipFunctionPanel);
                    stripFFGaGroup.AddFunction("ChanTile.StripFaderFP.FPAdaptor.Encoder",
                        functionLocation: AssignerFunctionLocation.StripFlipFunctionPanel);
                    stripFFGaGroup.AddFunction("FlipAndFollowGroupAssigner.FlipToFader",
                        functionLocation: AssignerFunctionLocation.AllDevices);
                    stripFFGaGroup.AddFunction("FlipAndFollowGroupAssigner.IsPathLockedFunc",
                        functionLocation: AssignerFunctionLocation.AllDevices);
                }
            }
        }
        private static void BuildBlankFunctionGroup()
        {
            var blankGroupAssigner = new FunctionGroup("BlankQuickControlLabelFunctions", AssignerRegularity.All, 0, 0);

            // Sixteen eight-slot no-function groups, one for each strip's eight controls.
            for (var i = 1; i <= 16; i++)
            {
                blankGroupAssigner.AddFunctionGroup(GetNoFunctionGroup(8));
            }

        }

        #endregion Function Mapping
    }
}
