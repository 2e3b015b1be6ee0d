/*
 * Catalogues the effect rack types and provides lookups for several effect families: MEQ,
 * AutoGain, dynamic EQ, parametric EQ, matrix mixer, multi-tap delay and hall reverb. For a given
 * type, each lookup returns a type name, a band, section or tap count, or a size. Most lookups
 * assert when given a type outside their family and then return an empty string or zero. The three
 * protected build overrides register control groups, function groups and helper callbacks with the
 * GroupBuilder base. Control groups are rebuilt for every channel-view location plus the effects
 * settings window, with the location appended to each group name. Function groups are built once.
 */
namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    using AssignerGroups;
    using GraphicsAssignerLib;
    using NetworkTypes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UtilsLib;

    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Equals the length of MultiBandCompPageNames, so each of the three bands lines up with
        /// one page name.
        /// </summary>
        public const int NumMultiBandCompBands = 3;
        public const int NumJellyfishPhaseScopeLegs = 8;
        public const int NumDrawEqBands = 32;
        public const int DynamicEQNumPagedCtrls = 8;

        private const int SmallGroupSize = 6;
        private const int LargeGroupSize = 32;

        /// <summary>
        /// Does no work of its own; groups are created by the build overrides below, not at
        /// construction.
        /// </summary>
        public EffectsGroups()
        {
        }

        /// <summary>
        /// Fixed catalogue of rack effect types. Every member of the family properties below
        /// appears here except the AutoGain types, which are absent from this list.
        /// </summary>
        private static readonly EffectsRackType[] effectsRackTypes = new EffectsRackType[]
        {
            EffectsRackType.AllPass,
            EffectsRackType.AmbisonicsDecoder,
            EffectsRackType.AmbisonicsDecoderNew,
            EffectsRackType.AmbisonicsEncoder,
            EffectsRackType.AmbisonicsTranscoder,
            EffectsRackType.AmpCabinet,
            EffectsRackType.AutoBpm,
            EffectsRackType.LongBasicDelay,
            EffectsRackType.ShortBasicDelay,
            EffectsRackType.BassAmp,
            EffectsRackType.BbcPpm,
            EffectsRackType.BinauralRendererLarge,
            EffectsRackType.BinauralRendererMedium,
            EffectsRackType.BinauralRendererSmall,
            EffectsRackType.BlitsGenerator,
            EffectsRackType.BusComp,
            EffectsRackType.BandSplitChorus,
            EffectsRackType.GuitarChorus,
            EffectsRackType.StereoChorus,
            EffectsRackType.VocalChorus,
            EffectsRackType.DeEsser,
            EffectsRackType.DeNoiser,
            EffectsRackType.DrawEq,
            EffectsRackType.DynamicEqFourBand,
            EffectsRackType.DynamicEqOneBand,
            EffectsRackType.DynamicEqTwoBand,
            EffectsRackType.Enhancer,
            EffectsRackType.FFTAnalyser,
            EffectsRackType.BandSplitFlanger,
            EffectsRackType.ClassicFlanger,
            EffectsRackType.EnvelopeFlanger,
            EffectsRackType.PanningFlanger,
            EffectsRackType.FunctionGeneratorPlus,
            EffectsRackType.Graphic,
            EffectsRackType.JellyfishPhaseScope,
            EffectsRackType.LissajousPhaseScope,
            EffectsRackType.ListenMicComp,
            EffectsRackType.LoudnessMeter,
            EffectsRackType.LtRtDecoder,
            EffectsRackType.LtRtDownMixer,
            EffectsRackType.MatrixMixerL,
            EffectsRackType.MatrixMixerS,
            EffectsRackType.MEq16,
            EffectsRackType.MEq24,
            EffectsRackType.MEq8,
            EffectsRackType.DownMixer1,
            EffectsRackType.MultiBandCompressor,
            EffectsRackType.TwoTapMultiTapDelay,
            EffectsRackType.FourTapMultiTapDelay,
            EffectsRackType.SixTapMultiTapDelay,
            EffectsRackType.Parametric6Eq,
            EffectsRackType.Parametric10Eq,
            EffectsRackType.PhaserClassic,
            EffectsRackType.PingPongDelay,
            EffectsRackType.PitchShifter,
            EffectsRackType.RackGate,
            EffectsRackType.Reverb,
            EffectsRackType.DegenVerb,
            EffectsRackType.BuiltInGatedReverb,
            EffectsRackType.BuiltInHallReverbAmbient,
            EffectsRackType.BuiltInHallReverbCathedral,
            EffectsRackType.BuiltInHallReverbRecordingRoom,
            EffectsRackType.BuiltInHallReverbStadium,
            EffectsRackType.BuiltInHallReverbTight,
            EffectsRackType.BuiltInPlateReverb,
            EffectsRackType.SimpleLongDelay,
            EffectsRackType.SimpleShortDelay,
            EffectsRackType.SignalDetector,
            EffectsRackType.SplMeter,
            EffectsRackType.DownMixer2,
            EffectsRackType.StereoIdentGenerator,
            EffectsRackType.Summer,
            EffectsRackType.TapeEcho,
            EffectsRackType.Transient,
            EffectsRackType.TruePeakMeter,
            EffectsRackType.UpMixer,
            EffectsRackType.VHDSaturate
        };

        private static readonly string[] editPageNames = new [] { "Edit", "Edit Names" };

        /// <summary>
        /// Indexed in band order (0 is Low, 2 is High); its length must stay equal to
        /// NumMultiBandCompBands.
        /// </summary>
        public static readonly string[] MultiBandCompPageNames = new [] { "Low", "Mid", "High" };
        /// <summary>
        /// Two page names for the hall reverbs; this pairs with the types yielded by
        /// ReverbHallEffectsRackTypes.
        /// </summary>
        public static readonly string[] ReverbHallPageNames = new [] { "Verb", "ER" };

        /// <summary>
        /// Lazy iterator yielding the MEQ types in ascending section count. Each yielded value is
        /// accepted by GetMeqTypeName and GetMeqNumSections without asserting.
        /// </summary>
        public static IEnumerable<EffectsRackType> MeqEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.MEq8;
                yield return EffectsRackType.MEq16;
                yield return EffectsRackType.MEq24;
            }
        }

        /// <summary>
        /// Maps an MEQ type to its upper-case name. Any other type trips the assert, and if
        /// execution continues, the method returns an empty string.
        /// </summary>
        public static string GetMeqTypeName(EffectsRackType meqType)
        {
            switch (meqType)
            {
                case EffectsRackType.MEq8: return "MEQ8";
                case EffectsRackType.MEq16: return "MEQ16";
                case EffectsRackType.MEq24: return "MEQ24";
            }
            PriroraAssert.Assert(false, "GetMEQTypeName can only be called with an MEQ EffectsRackType");
            return string.Empty;
        }

        /// <summary>
        /// The section count is the numeral in the type name, for example MEq16 gives 16. A non-MEQ
        /// type asserts and then yields 0.
        /// </summary>
        public static int GetMeqNumSections(EffectsRackType meqType)
        {
            switch (meqType)
            {
                case EffectsRackType.MEq8: return 8;
                case EffectsRackType.MEq16: return 16;
                case EffectsRackType.MEq24: return 24;
            }
            PriroraAssert.Assert(false, "GetMEQNumSections can only be called with an MEQ EffectsRackType");
            return 0;
        }

        /// <summary>
        /// Yields the five AutoGain types in ascending size, each one valid for GetAutoGainSize,
        /// GetAutoGainTypeName and GetAutoGainPages.
        /// </summary>
        public static IEnumerable<EffectsRackType> AutoGainEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.AutoGain4;
                yield return EffectsRackType.AutoGain8;
                yield return EffectsRackType.AutoGain12;
                yield return EffectsRackType.AutoGain16;
                yield return EffectsRackType.AutoGain24;
            }
        }

        /// <summary>
        /// Channel count of an AutoGain type, from 4 to 24. Anything else asserts and returns 0,
        /// which GetAutoGainPages then turns into zero pages.
        /// </summary>
        public static int GetAutoGainSize(EffectsRackType autoGainType)
        {
            switch (autoGainType)
            {
                case EffectsRackType.AutoGain4: return 4;
                case EffectsRackType.AutoGain8: return 8;
                case EffectsRackType.AutoGain12: return 12;
                case EffectsRackType.AutoGain16: return 16;
                case EffectsRackType.AutoGain24: return 24;
            }
            PriroraAssert.Assert(false, "GetAutoGainSize can only be called with an AutoGain EffectsRackType");
            return 0;
        }

        /// <summary>
        /// The returned name matches the enum member name exactly. A non-AutoGain type asserts and
        /// returns an empty string.
        /// </summary>
        public static string GetAutoGainTypeName(EffectsRackType autoGainType)
        {
            switch (autoGainType)
            {
                case EffectsRackType.AutoGain4: return "AutoGain4";
                case EffectsRackType.AutoGain8: return "AutoGain8";
                case EffectsRackType.AutoGain12: return "AutoGain12";
                case EffectsRackType.AutoGain16: return "AutoGain16";
                case EffectsRackType.AutoGain24: return "AutoGain24";
            }
            PriroraAssert.Assert(false, "GetAutoGainTypeName can only be called with an Auto Gain EffectsRackType");
            return string.Empty;
        }

        /// <summary>
        /// Splits an AutoGain's channels into pages of eight, rounding up. Example: AutoGain12
        /// gives 12/8 = 1 with remainder 4, so 2 pages. AutoGain16 gives exactly 2. AutoGain4 gives
        /// 0 plus 1, so 1 page. A non-AutoGain type calls GetAutoGainSize twice, so it asserts
        /// twice and ends with 0 pages.
        /// </summary>
        public static int GetAutoGainPages(EffectsRackType autoGainType)
        {
            // Integer division truncates, so this is the count of full eight-channel pages only.
            var numPages = GetAutoGainSize(autoGainType)/8;
            // in case of the remainder, add another page
            if (GetAutoGainSize(autoGainType) % 8 != 0)
            {
                ++numPages;
            }
            return numPages;
        }

        /// <summary>
        /// Yields the three dynamic EQ types accepted by GetDynamicEQNumBands and
        /// GetDynamicEQTypeName.
        /// </summary>
        public static IEnumerable<EffectsRackType> DynamicEQEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.DynamicEqFourBand;
                yield return EffectsRackType.DynamicEqOneBand;
                yield return EffectsRackType.DynamicEqTwoBand;
            }
        }

        public static int GetDynamicEQNumBands(EffectsRackType dynamicEQType)
        {
            switch (dynamicEQType)
            {
                // Band counts do not follow declaration order: DynamicEqFourBand has 4 bands,
                // DynamicEqTwoBand has 2 and DynamicEqOneBand has 1.
                case EffectsRackType.DynamicEqFourBand: return 4;
                case EffectsRackType.DynamicEqTwoBand: return 2;
                case EffectsRackType.DynamicEqOneBand: return 1;
            }
            PriroraAssert.Assert(false, "GetDynamicEQNumBands can only be called with a Dynamic EQ EffectsRackType");
            return 0;
        }

        /// <summary>
        /// Yields the ten-band type first, then the six-band one; both are handled by the two
        /// parametric EQ lookups.
        /// </summary>
        public static IEnumerable<EffectsRackType> ParametricEQEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.Parametric10Eq;
                yield return EffectsRackType.Parametric6Eq;
            }
        }

        /// <summary>
        /// Unlike the other name lookups, this one has no assert: any type other than the two
        /// parametric EQs silently returns an empty string. The ten-band type gets the plain name,
        /// while the six-band type carries its count.
        /// </summary>
        public static string GetParametricEQTypeName(EffectsRackType parametricEQType)
        {
            switch (parametricEQType)
            {
                case EffectsRackType.Parametric10Eq: return "ParametricEQ";
                case EffectsRackType.Parametric6Eq: return "Parametric6EQ";
            }
            return string.Empty;
        }

        /// <summary>
        /// Also has no assert, so callers passing another type get 0 bands without any signal.
        /// </summary>
        public static int GetParametricEQNumBands(EffectsRackType parametricEQType)
        {
            switch (parametricEQType)
            {
                case EffectsRackType.Parametric10Eq: return 10;
                case EffectsRackType.Parametric6Eq: return 6;
            }
            return 0;
        }

        /// <summary>
        /// The four-band type uses the bare name "DynamicEQ", while the two- and one-band types
        /// append their band count.
        /// </summary>
        public static string GetDynamicEQTypeName(EffectsRackType dynamicEQType)
        {
            switch (dynamicEQType)
            {
                case EffectsRackType.DynamicEqFourBand: return "DynamicEQ";
                case EffectsRackType.DynamicEqTwoBand: return "DynamicEQ2";
                case EffectsRackType.DynamicEqOneBand: return "DynamicEQ1";
            }
            PriroraAssert.Assert(false, "GetDynamicEQTypeName can only be called with a Dynamic EQ EffectsRackType");
            return string.Empty;
        }

        /// <summary>
        /// Both matrix mixer types; their sizes come from GetMatrixMixerMaxSize or
        /// GetMatrixMixerSize.
        /// </summary>
        public static IEnumerable<EffectsRackType> MatrixMixerEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.MatrixMixerL;
                yield return EffectsRackType.MatrixMixerS;
            }
        }

        public static int GetMatrixMixerMaxSize(EffectsRackType matrixMixerType)
        {
            // Only MatrixMixerS is 8; every other value, including types that are not matrix
            // mixers, falls through to 16 without an assert.
            return matrixMixerType == EffectsRackType.MatrixMixerS ? 8 : 16;
        }

        /// <summary>
        /// Yields the multi-tap delays from six taps down to two.
        /// </summary>
        public static IEnumerable<EffectsRackType> MultiTapDelayEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.SixTapMultiTapDelay;
                yield return EffectsRackType.FourTapMultiTapDelay;
                yield return EffectsRackType.TwoTapMultiTapDelay;
            }
        }

        public static int GetMultiTapDelayNumTaps(EffectsRackType multiTapType)
        {
            switch (multiTapType)
            {
                // SixTapMultiTapDelay has 6 taps, more than the 4-tap and 2-tap
                // variants.
                case EffectsRackType.SixTapMultiTapDelay: return 6;
                case EffectsRackType.FourTapMultiTapDelay: return 4;
                case EffectsRackType.TwoTapMultiTapDelay: return 2;
            }
            PriroraAssert.Assert(false, "GetMultiTapDelayNumTaps can only be called with a MultiTapDelay EffectsRackType");
            return 0;
        }

        /// <summary>
        /// Only the six-tap type lacks a numeral in its name ("MultiTapDelay"); the others embed
        /// the tap count after "Multi".
        /// </summary>
        public static string GetMultiTapDelayTypeName(EffectsRackType multiTapType)
        {
            switch (multiTapType)
            {
                case EffectsRackType.SixTapMultiTapDelay: return "MultiTapDelay";
                case EffectsRackType.FourTapMultiTapDelay: return "Multi4TapDelay";
                case EffectsRackType.TwoTapMultiTapDelay: return "Multi2TapDelay";
            }
            PriroraAssert.Assert(false, "GetMultiTapDelayTypeName can only be called with a MultiTapDelay EffectsRackType");
            return string.Empty;
        }

        public static IEnumerable<EffectsRackType> ReverbHallEffectsRackTypes
        {
            get
            {
                // BuiltInHallReverbOriginal appears here but not in effectsRackTypes, while the five named halls
                // appear in both lists.
                yield return EffectsRackType.BuiltInHallReverbOriginal;
                yield return EffectsRackType.BuiltInHallReverbRecordingRoom;
                yield return EffectsRackType.BuiltInHallReverbStadium;
                yield return EffectsRackType.BuiltInHallReverbCathedral;
                yield return EffectsRackType.BuiltInHallReverbTight;
                yield return EffectsRackType.BuiltInHallReverbAmbient;
            }
        }

        /// <summary>
        /// The Original hall maps to the bare name "ReverbHall", and every other hall appends its
        /// variant. A type outside the six halls asserts and returns an empty string.
        /// </summary>
        public static string GetReverbHallTypeName(EffectsRackType reverbHallType)
        {
            switch (reverbHallType)
            {
                case EffectsRackType.BuiltInHallReverbOriginal: return "ReverbHall";
                case EffectsRackType.BuiltInHallReverbRecordingRoom: return "ReverbHallRecordingRoom";
                case EffectsRackType.BuiltInHallReverbStadium: return "ReverbHallStadium";
                case EffectsRackType.BuiltInHallReverbCathedral: return "ReverbHallCathedral";
                case EffectsRackType.BuiltInHallReverbTight: return "ReverbHallTight";
                case EffectsRackType.BuiltInHallReverbAmbient: return "ReverbHallAmbient";
            }
            PriroraAssert.Assert(false, "GetReverbHallTypeName can only be called with a ReverbHall EffectsRackType");
            return string.Empty;
        }

        public static int GetMatrixMixerSize(EffectsRackType type)
        {
            // Gives the same answer as GetMatrixMixerMaxSize for every input: 8 for MatrixMixerS,
            // 16 for anything else.
            return type == EffectsRackType.MatrixMixerS ? 8 : 16;
        }

        public static int GetMatrixMixerMaxNumDisplayedOutputs(EffectsRackType type)
        {
            // Caps the displayed outputs at 12, so MatrixMixerS shows all 8 while a 16-wide
            // matrix shows only 12.
            return Math.Min(GetMatrixMixerSize(type), 12);
        }

        /// <summary>
        /// Runs the same sequence of builders for each location. Because every group name has the
        /// location appended (for example "FXMeters" plus the location), each location gets its own
        /// distinct set of control groups instead of colliding ids.
        /// </summary>
        protected override void BuildControlGroups()
        {
            // Concat places the effects settings window after all channel-view locations, so it is
            // handled last.
            foreach (var location in AssignerControlLocationHelper.GetChannelViewControlLocations().Concat(new[] { AssignerControlLocation.EffectsSettingsWindow }))
            {
                BuildOverallDspControlGroup(location);
                BuildMeterControlGroup(location);
                BuildRackControlGroup(location);
                BuildSlotControlGroups(location);
                // SearchControl and QuotePartition receive the same location as the builders
                // above.
                SearchControl(location);
                QuotePartition(location);

                // Effects container control groups are built after the other groups for the same
                // location.
                BuildEffectsContainerControlGroups(location);
            }
        }

        /// <summary>
        /// Function groups take no location, so unlike control groups they are built once rather
        /// than per location.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            BuildOverallDspFunctionGroup();
            BuildMeterFunctionGroups();
            BuildRackFunctionGroup();
            ListDomain();
            DisposeDialog();

            BuildEffectsContainerFunctionGroups();
        }

        /// <summary>
        /// Registers CopyToolbar to run when a rack object is first used, then calls ClearNetwork;
        /// the registration happens before that call.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            GraphicsAssignerLib.EffectFunctionGroup.RackObjectBuilder.RegisterCallbackWhenRackObjectUsedForFirstTime(CopyToolbar);
            ClearNetwork();
        }

        /// <summary>
        /// Every control group id in this builder uses the RackFx regularity with a fixed 1. Only
        /// the name and index vary, and the index defaults to 0.
        /// </summary>
        protected ControlGroupId GetControlGroupId(string controlGroupName, int index = 0)
        {
            return new ControlGroupId(controlGroupName, AssignerRegularity.RackFx, 1, index);
        }

        /// <summary>
        /// Builds a single group of six DSP usage controls through a fluent chain, each AddControl
        /// returning the group for the next call.
        /// </summary>
        private void BuildOverallDspControlGroup(AssignerControlLocation location)
        {
            new ControlGroup(GetControlGroupId("FXOverallDsp" + location), location)
            .AddControl("MaxFxSlotsAllowedInUse")
            .AddControl("MaxFxSlotsAllowedDsp")
            .AddControl("NumFxSlotsInUse")
            .AddControl("NumFxSlotsWithDsp")
            .AddControl("OverallDspUsage")
            .AddControl("PerEffectTypeDspUsage");
        }

        /// <summary>
        /// Lists six functions in the same order as the six controls of
        /// BuildOverallDspControlGroup. All use the Ignition regularity with both numeric arguments
        /// 0.
        /// </summary>
        private void BuildOverallDspFunctionGroup()
        {
            new FunctionGroup("FXOverallDspFunctions", AssignerRegularity.Ignition)
            .AddFunction("FXRackMaxSlotsAllowedInUse", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackMaxSlotsAllowedDsp", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackNumSlotsInUse", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackNumSlotsWithDsp", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackDspUsed", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXTypeDspUsed", AssignerRegularity.Ignition, 0, 0);
        }

        /// <summary>
        /// The group is registered with just the input and output meter controls for this location.
        /// </summary>
        private void BuildMeterControlGroup(AssignerControlLocation location)
        {
            var group = new ControlGroup(GetControlGroupId("FXMeters" + location), location);
            group.AddControl("FXInputMeter")
            .AddControl("FXOutputMeter");
        }

        /// <summary>
        /// Unlike the per-location control group, these function groups are built once per FX slot.
        /// </summary>
        private void BuildMeterFunctionGroups()
        {
            // Creates one meter function group per FX slot, with
            // an input and an output meter in each.
            var groups = GetFunctionGroupSpecifiers(AssignerRegularity.FxSlotNumber);

            // Each specifier passes through the meter group factory singleton, and every resulting
            // group gets the same two function names.
            foreach (var group in groups.Select(g => GroupFactories.Instance.CreateMeterGroup(g)))
            {
                group.AddFunction("InputMeter")
                    .AddFunction("OutputMeter");
            }
        }

        /// <summary>
        /// For each rack number from 1 up to the FxRackType maximum, adds three controls whose
        /// names embed the number. For example, rack 2 gives "FXRack2.RackName",
        /// "FXRack2.RackNumber" and "MiscFXSolo2". A single "FXList" control follows the loop.
        /// </summary>
        private void BuildRackControlGroup(AssignerControlLocation location)
        {
            var group = new ControlGroup(GetControlGroupId("RackControls" + location), location);

            // Enumerable.Range(1, n) yields 1 to n. If the maximum is 0, the loop adds nothing and
            // only FXList is added.
            foreach (var i in Enumerable.Range(1, AssignerRegularityHelper.Max(AssignerRegularity.FxRackType)))
            {
                var selectionStem = "FXRack" + i;
                var rackName = selectionStem + ".RackName";
                var rackNumber = selectionStem + ".RackNumber";
                var soloButton = "MiscFXSolo" + i;

                group.AddControl(rackName)
                    .AddControl(rackNumber)
                    .AddControl(soloButton);
            }

            group.AddControl("FXList");
        }

        /// <summary>
        /// Mirrors BuildRackControlGroup rack by rack: for each rack number, adds a name function,
        /// a display function and a solo bus assignment, then one Ignition-level function after the
        /// loop.
        /// </summary>
        private void BuildRackFunctionGroup()
        {
            var group = new FunctionGroup("RackFunctions", AssignerRegularity.Fx, 1, 0);

            foreach (var i in Enumerable.Range(1, AssignerRegularityHelper.Max(AssignerRegularity.FxRackType)))
            {
                group
                .AddFunction("Name", AssignerRegularity.FxRackType, i, 0)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("0" + i))
                .AddFunction("SoloBusAssignment", AssignerRegularity.FxRackType, i, 0);
            }

            group.AddFunction("FXRackAvailableProcessing", AssignerRegularity.Ignition, 0, 0);
        }

        /// <summary>
        /// Builds an outer group for the location holding one child group per FX slot.
        /// </summary>
        private void BuildSlotControlGroups(AssignerControlLocation location)
        {
            var group = new ControlGroup(GetControlGroupId("FXSlots" + location), location);

            // Add a control group per slot, linking the slot's controls and its button groups.
            foreach (var slot in GetControlGroupSpecifiers(AssignerRegularity.FxSlotNumber))
            {
                // Each slot group holds five plain controls and four nested groups (image, in, out
                // and key button). Each nested group's id is derived from the slot specifier with
                // its own name plus the location, so ids stay unique per slot and per location.
                group.AddControlGroup(new ControlGroup(slot.ToControlGroupId("FXSlot" + location), location)
                .AddControl("FXSlotSelect")
                .AddControl("FXSlotNo")
                .AddControl("FXLabel")
                .AddControl("FXName")
                .AddControl("DSPDeallocated")
                .AddControlGroup(new ControlGroup(slot.ToControlGroupId("FXImage" + location), location).AddControl("FXImage.SelectedFX").AddControl("FXImage.FxOnOff"))
                .AddControlGroup(new ControlGroup(slot.ToControlGroupId("InButton" + location), location).AddControl("InButton.Led"))
                .AddControlGroup(new ControlGroup(slot.ToControlGroupId("OutButton" + location), location).AddControl("OutButton.Led"))
                .AddControlGroup(new ControlGroup(slot.ToControlGroupId("KeyButton" + location), location).AddControl("KeyButton.Led")));
            }
        }
    }
}
