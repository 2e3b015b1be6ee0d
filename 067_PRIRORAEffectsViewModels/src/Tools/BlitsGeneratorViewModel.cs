/*
 * Declares view models for a rack of effect tools, plus a colour-gradient helper. The generator
 * and down-mixer view models follow the same two-step pattern. Their constructors create each
 * control, register it with AddChildren and keep it in a property. LoadInScope then binds each
 * control to a string key through the AssignerScope. The two generator subclasses call the base
 * LoadInScope first and then bind their own extra align-level controls. HeatMap is standalone: it
 * turns a number into a colour by linear interpolation between evenly spaced colour stops.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public class BlitsGeneratorViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public BlitsGeneratorViewModel()
        {
            // Sums all three segments, so ProgramLength is 4800 + 5400 + 3200 = 13400. It is fixed
            // here and does not follow the later state of the Ident51, IdentStereo or PhaseCheck
            // switches.
            ProgramLength = SegmentInfo.GetProgramLength(SegmentInfo.SegmentOption.Ident51 | SegmentInfo.SegmentOption.IdentStereo | SegmentInfo.SegmentOption.IdentPhaseCheck);

            AddChildren(Ident51 = new LedSwitchAssignerControlViewModel());
            AddChildren(IdentStereo = new LedSwitchAssignerControlViewModel());
            AddChildren(PhaseCheck = new LedSwitchAssignerControlViewModel());
            AddChildren(Loop = new LedSwitchAssignerControlViewModel());
            AddChildren(Generate = new LedSwitchAssignerControlViewModel());
            AddChildren(Reset = new LedSwitchAssignerControlViewModel());
            AddChildren(ProgressMeter = new MeterViewModel());
        }
        #region static class helpers
        /// <summary>
        /// Holds the length of each ident segment and sums the lengths for any combination of
        /// segments.
        /// </summary>
        public static class SegmentInfo
        {
            /// <summary>
            /// Each member is a distinct power of two, so segments can be combined with | and
            /// tested one bit at a time.
            /// </summary>
            [System.Flags]
            public enum SegmentOption
            {
                Ident51 = 1,
                IdentStereo = 2,
                IdentPhaseCheck = 4
            }
            /// <summary>
            /// Only single-flag values are keys, so combined values must be split into bits before
            /// lookup, as GetProgramLength does.
            /// </summary>
            private static readonly Dictionary<SegmentOption, int> s_segmentSet = new Dictionary<SegmentOption, int> { { SegmentOption.Ident51, 4800 }, { SegmentOption.IdentStereo, 5400 }, { SegmentOption.IdentPhaseCheck, 3200 } };

            /// <summary>
            /// Adds the length of each segment whose bit is set. For example, Ident51 |
            /// IdentPhaseCheck gives 4800 + 3200 = 8000. No flags gives 0, and bits outside the
            /// three defined values are ignored.
            /// </summary>
            public static int GetProgramLength(SegmentOption options)
            {
                var length = 0;

                if((options & SegmentOption.Ident51) != 0)
                {
                    length += s_segmentSet[SegmentOption.Ident51];
                }

                if((options & SegmentOption.IdentStereo) != 0)
                {
                    length += s_segmentSet[SegmentOption.IdentStereo];
                }

                if((options & SegmentOption.IdentPhaseCheck) != 0)
                {
                    length += s_segmentSet[SegmentOption.IdentPhaseCheck];
                }

                return length;
            }
        }
        #endregion

        #region Dynamic Controls
        public int ProgramLength { get; private set; }

        public LedSwitchAssignerControlViewModel Ident51 { get; private set; }
        public LedSwitchAssignerControlViewModel IdentStereo { get; private set; }
        public LedSwitchAssignerControlViewModel PhaseCheck { get; private set; }
        public LedSwitchAssignerControlViewModel Loop { get; private set; }
        public LedSwitchAssignerControlViewModel Generate { get; private set; }
        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        public MeterViewModel ProgressMeter { get; private set; }
        #endregion

        /// <summary>
        /// Virtual so that subclasses can bind extra controls after these. Each dictionary entry
        /// pairs a child control with the key it is bound to in the scope.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls
            (
                  new Dictionary<IBuildsAssignerControl, string>
                    {
                        {Ident51, "Gen51"},
                        {IdentStereo, "GenStereo"},
                        {PhaseCheck, "GenPhaseCheck"},
                        {Loop, "Loop"},
                        {Generate, "Generate"},
                        {Reset, "ResetSequence"},
                        {ProgressMeter, "ProgressMeter"}
                    }
            );
        }
    }

    public class MainMenuBlitsGeneratorViewModel : BlitsGeneratorViewModel
    {
        #region Constructor
        public MainMenuBlitsGeneratorViewModel()
        {
            // Only the main-menu variant has AlignLevel, which is bound separately in its
            // LoadInScope override.
            AddChildren(AlignLevel = new DisplayStringAndRealValueViewModel());
        }
        #endregion

        #region UI-facing properties
        /// <summary>
        /// Constant, so every instance of this class reports the same rack type.
        /// </summary>
        public EffectsRackType EffectType { get { return EffectsRackType.BlitsGenerator; } }

        public DisplayStringAndRealValueViewModel AlignLevel { get; private set; }
        #endregion

        /// <summary>
        /// Binds the shared generator controls first, then binds AlignLevel to its value key and
        /// its string key.
        /// </summary>
        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);
            AlignLevel.LoadInScope(assignerScope, "AlignLevel.Value", "AlignLevel.String");
        }
    }
    /// <summary>
    /// Small-screen variant: replaces AlignLevel with a separate real-value control and a label,
    /// and adds a banner image.
    /// </summary>
    public class SmallScreenBlitsGeneratorViewModel : BlitsGeneratorViewModel
    {
        #region Constructor
        public SmallScreenBlitsGeneratorViewModel()
        {
            AddChildren(AlignLevelReal = new RealAssignerControlViewModel());
            AddChildren(AlignLevelLabel = new LabelDisplayViewModel());
        }
        #endregion

        #region UI-facing properties
        /// <summary>
        /// A relative path returned as a constant string; it is not checked here.
        /// </summary>
        public string BlitsGenImage { get { return @"Tools\BlitsGenerator\BlitsGenerator_57_Banner.png"; } }

        public RealAssignerControlViewModel AlignLevelReal { get; private set; }
        public LabelDisplayViewModel AlignLevelLabel { get; private set; }
        #endregion

        /// <summary>
        /// Runs the base bindings first, so the six switches and the progress meter are bound
        /// before the two align-level controls.
        /// </summary>
        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);

            assignerScope.BuildAssignerControls
            (
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {AlignLevelReal, "AlignLevel.Real"},
                    {AlignLevelLabel, "AlignLevel.Label"},
                }
            );
        }
    }

    public class DownMixerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Constructor
        /// <summary>
        /// With no argument, the type is MainMenu_DownMixer, which selects the mono label set
        /// below.
        /// </summary>
        public DownMixerViewModel(EffectsRackType effectType = EffectsRackType.MainMenu_DownMixer)
        {
            EffectType = effectType;

            #region Children
            AddChildren(LeftRightLevel = new SelectableRealAssignerControlData());
            AddChildren(CenterLevel = new SelectableRealAssignerControlData());
            AddChildren(SurroundLevel = new SelectableRealAssignerControlData());
            AddChildren(OutputLevel = new SelectableRealAssignerControlData());
            AddChildren(TbDim = new SelectableRealAssignerControlData());

            AddChildren(TbToOutput = new LedSwitchAssignerControlViewModel());
            AddChildren(Tone = new LedSwitchAssignerControlViewModel());
            AddChildren(DefaultFoldDown = new LedSwitchAssignerControlViewModel());
            AddChildren(AlternateFoldDown = new LedSwitchAssignerControlViewModel());
            AddChildren(M3 = new LedSwitchAssignerControlViewModel());
            AddChildren(M6 = new LedSwitchAssignerControlViewModel());
            AddChildren(Solo = new LedSwitchAssignerControlViewModel());
            #endregion Children
            // Creates exactly two meters. Their positions 0 and 1 are bound as "Meter1" and
            // "Meter2" in LoadInScope.
            AddChildren(Meter = Enumerable.Range(1, 2).Select(index => new MeterViewModel()).BuildReadOnlyObservableCollection());
            // Mono only for MainMenu_DownMixer; any other rack type gets the stereo labels.
            var monoEffect = (effectType == EffectsRackType.MainMenu_DownMixer);
            #region Labels
            // Eight input slots. In mono the tone inputs read "Tone" and "N/A"; in stereo they
            // read "Tone L" and "Tone R".
            RoutingInputLabels = new[]
			{
				"L",
				"R",
				"C",
				"Ls",
				"Rs",
				monoEffect ? "Tone" : "Tone L",
				monoEffect ? "N/A" : "Tone R",
				"TB Bus"
			};
            #endregion
            #region Labels
            // Eight output slots, of which only the first two can carry a name. Mono gives "Mono"
            // and "N/A", stereo gives "Stereo L" and "Stereo R", and the other six are always
            // "N/A".
            RoutingOutputLabels = new[]
			{
				monoEffect ? "Mono" : "Stereo L",
				monoEffect ? "N/A" : "Stereo R",
				"N/A",
				"N/A",
				"N/A",
				"N/A",
				"N/A",
				"N/A"
			};
            #endregion
        }
        #endregion

        #region UI-facing properties
        public EffectsRackType EffectType { get; private set; }

        public SelectableRealAssignerControlData LeftRightLevel { get; private set; }
        public SelectableRealAssignerControlData CenterLevel { get; private set; }
        public SelectableRealAssignerControlData SurroundLevel { get; private set; }
        public SelectableRealAssignerControlData OutputLevel { get; private set; }
        public SelectableRealAssignerControlData TbDim { get; private set; }
        public LedSwitchAssignerControlViewModel TbToOutput { get; private set; }
        public LedSwitchAssignerControlViewModel Tone { get; private set; }
        public LedSwitchAssignerControlViewModel DefaultFoldDown { get; private set; }
        public LedSwitchAssignerControlViewModel AlternateFoldDown { get; private set; }
        public LedSwitchAssignerControlViewModel M3 { get; private set; }
        public LedSwitchAssignerControlViewModel M6 { get; private set; }
        public LedSwitchAssignerControlViewModel Solo { get; private set; }

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<MeterViewModel> Meter { get; private set; }

        public string[] RoutingInputLabels { get; private set; }
        public string[] RoutingOutputLabels { get; private set; }
        #endregion

        #region LoadInScope
        /// <summary>
        /// Calls LoadAllScopedChildren on the container before binding this class's own controls by
        /// key.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            assignerScope.BuildAssignerControls
            (
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {LeftRightLevel, "LeftRightLevel"},
                    {CenterLevel, "CenterLevel"},
                    {SurroundLevel, "SurroundLevel"},
                    {OutputLevel, "OutputLevel"},
                    {TbDim, "TbDim"},
                    {TbToOutput, "TbToOutput"},
                    {Tone, "Tone"},
                    {DefaultFoldDown, "DefaultFoldDown"},
                    {AlternateFoldDown, "AlternateFoldDown"},
                    {M3, "M3"},
                    {M6, "M6"},
                    {Solo, "Solo"}
                }
            );
            // The bound of 2 has to match the count in Enumerable.Range(1, 2) in the constructor.
            // Changing one without the other either leaves meters unbound or indexes past the
            // collection.
            for(var id = 0; id < 2; ++id)
            {
                assignerScope.BuildAssignerControl(Meter[id], "Meter" + (id + 1));
            }
        }
        #endregion
    }


    /// <summary>
    /// Maps a value in [MinValue, MaxValue] onto colour stops spread evenly across that range.
    /// </summary>
    public class HeatMap
    {
        private readonly double m_minValue;
        private readonly double m_maxValue;
        private readonly List<System.Windows.Media.Color> m_colours;

        public HeatMap(double minValue, double maxValue, params System.Windows.Media.Color[] colours)
        {
            m_minValue = minValue;
            m_maxValue = maxValue;
            // The params array is copied into a private list. Colours also returns a fresh copy,
            // so callers cannot change the stops.
            m_colours = colours.ToList();
        }

        public double MinValue { get { return m_minValue; } }
        public double MaxValue { get { return m_maxValue; } }
        public IEnumerable<System.Windows.Media.Color> Colours { get { return new List<System.Windows.Media.Color>(m_colours); } }

        /// <summary>
        /// Example: range 0 to 100 with stops blue (0,0,255) and red (255,0,0) at value 25. The
        /// fraction is 0.25, so idx is 0, idx2 is 1 and fractBetween is 0.25. R becomes 0 + 0.25 ×
        /// 255 = 63.75, cast to 63, and B becomes 255 − 63.75 = 191.25, cast to 191.
        /// </summary>
        public System.Windows.Media.Color GetColour(double value)
        {
            // number of gradients
            var gCount = m_colours.Count;
            var fractionBetween = (value - MinValue) / (MaxValue - MinValue);

            // limit
            if(fractionBetween <= 0) { return m_colours[0]; }
            // The clamps matter for the index maths below. With the fraction strictly between 0
            // and 1, idx1 stays below gCount − 1, so idx2 is at most the last index.
            if(fractionBetween >= 1) { return m_colours[gCount - 1]; }

            var idx1 = (fractionBetween * (gCount - 1));  // Index of lower colour
            // The fraction is positive here, so the int cast acts as a floor and picks the lower
            // stop.
            var idx = (int)idx1;
            var idx2 = idx + 1;  // Index of upper color
            var fractBetween = idx1 - idx;    // Fraction between colour idx and idx2

            // Each delta is an int and can be negative. The blended channel stays between the two
            // stop values, so the byte cast only drops the fractional part.
            var deltaR = m_colours[idx2].R - m_colours[idx].R;
            var deltaG = m_colours[idx2].G - m_colours[idx].G;
            var deltaB = m_colours[idx2].B - m_colours[idx].B;

            // FromRgb yields a fully opaque colour, so any alpha in the stops is ignored.
            return System.Windows.Media.Color.FromRgb((byte)(m_colours[idx].R + fractBetween * deltaR),
                          (byte)(m_colours[idx].G + fractBetween * deltaG),
                           (byte)(m_colours[idx].B + fractBetween * deltaB));
        }
        /// <summary>
        /// Evaluates the midpoint of the range. With two stops this is their half-way blend. With
        /// three stops the fraction 0.5 gives idx1 = 1.0, so it returns the middle stop exactly.
        /// </summary>
        public System.Windows.Media.Color GetAverageColour()
        {
            return GetColour(0.5 * (MinValue + MaxValue));
        }
    }
}
