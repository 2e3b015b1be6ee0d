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
        public const int NumMultiBandCompBands = 3;
        public const int NumJellyfishPhaseScopeLegs = 8;
        public const int NumDrawEqBands = 32;
        public const int DynamicEQNumPagedCtrls = 8;

        /// <summary>
        /// Group size limits for containers built from these groups.
        /// </summary>
        private const int SmallGroupSize = 6;
        private const int LargeGroupSize = 32;

        public EffectsGroups()
        {
        }

        /// <summary>
        /// The full set of rack effect types handled by this builder.
        /// </summary>
        private static readonly EffectsRackType[] effectsRackTypes = new EffectsRackType[]
        {
            EffectsRackType.ReverbHallBells,
            EffectsRackType.HotCliffBells,
            EffectsRackType.LoadCliffBells,
            EffectsRackType.EffectsBuilder,
            EffectsRackType.TestPage,
            EffectsRackType.HotCliffDrawBells,
            EffectsRackType.LoadCliffDrawBells,
            EffectsRackType.DisposeDialog,
            EffectsRackType.ButlerPage,
            EffectsRackType.GainMatch,
            EffectsRackType.AGC,
            EffectsRackType.PinClipper,
            EffectsRackType.PinClipperST,
            EffectsRackType.PhaseScope,
            EffectsRackType.Slater,
            EffectsRackType.LimiterTypeLegendary,
            EffectsRackType.LimiterTypeMastering,
            EffectsRackType.LimiterTypeBroadcast,
            EffectsRackType.Sibilance,
            EffectsRackType.Induction,
            EffectsRackType.PhaseCorrector,
            EffectsRackType.DynamicEQCue,
            EffectsRackType.CompKnob,
            EffectsRackType.DynamicEQ,
            EffectsRackType.DynamicEQ1,
            EffectsRackType.DynamicEQ2,
            EffectsRackType.MultibandComp,
            EffectsRackType.LimiterV2,
            EffectsRackType.SlaterV2,
            EffectsRackType.LargerThanV2,
            EffectsRackType.Clipper,
            EffectsRackType.HFX,
            EffectsRackType.Holium,
            EffectsRackType.DDP,
            EffectsRackType.DDPRev2,
            EffectsRackType.SleepyDeplacerPv,
            EffectsRackType.SleepyDeplacerPl,
            EffectsRackType.SaturateBells,
            EffectsRackType.BassBucket,
            EffectsRackType.DeEsser,
            EffectsRackType.DeEsserV3,
            EffectsRackType.MonitorMatrix,
            EffectsRackType.MixerMatrix,
            EffectsRackType.MEQ8,
            EffectsRackType.MEQ16,
            EffectsRackType.MEQ24,
            EffectsRackType.MultiTapDelay,
            EffectsRackType.Multi2TapDelay,
            EffectsRackType.Multi4TapDelay,
            EffectsRackType.DynamicEQP,
            EffectsRackType.ParametricEQ,
            EffectsRackType.Parametric6EQ,
            EffectsRackType.AnalogueExp,
            EffectsRackType.AnalogueExpStereo,
            EffectsRackType.UtilityHPF,
            EffectsRackType.UtilityLPF,
            EffectsRackType.PitchShifter,
            EffectsRackType.VmsPageTestApp,
            EffectsRackType.CompPlusEnhancer,
            EffectsRackType.ReverbHallAmbient,
            EffectsRackType.ReverbHallCathedral,
            EffectsRackType.ReverbHallRecordingRoom,
            EffectsRackType.ReverbHallStadium,
            EffectsRackType.ReverbHallTight,
            EffectsRackType.MonitorFilterExp,
            EffectsRackType.Stereo4KChannelStrip,
            EffectsRackType.SurroundKitchenSink,
            EffectsRackType.Alias,
            EffectsRackType.MixerDsp,
            EffectsRackType.Utility,
            EffectsRackType.SleepyDeplacer,
            EffectsRackType.EchoServer,
            EffectsRackType.EQ500Collection1,
            EffectsRackType.EQ500Collection2,
            EffectsRackType.EQ500Collection3,
            EffectsRackType.Compressor,
            EffectsRackType.Gate
        };

        /// <summary>
        /// Page names for the edit view, in display order.
        /// </summary>
        private static readonly string[] editPageNames = new [] { "Edit", "Edit Names" };

        /// <summary>
        /// One page per band, in the same order as NumMultiBandCompBands.
        /// </summary>
        public static readonly string[] MultiBandCompPageNames = new [] { "Low", "Mid", "High" };
        public static readonly string[] ReverbHallPageNames = new [] { "Verb", "ER" };

        public static IEnumerable<EffectsRackType> MeqEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.MEQ8;
                yield return EffectsRackType.MEQ16;
                yield return EffectsRackType.MEQ24;
            }
        }

        public static string GetMeqTypeName(EffectsRackType meqType)
        {
            switch (meqType)
            {
                case EffectsRackType.MEQ8: return "MEQ8";
                case EffectsRackType.MEQ16: return "MEQ16";
                case EffectsRackType.MEQ24: return "MEQ24";
            }
            // After the assert, release builds still return an empty name, so callers must cope
            // with an empty string.
            PriroraAssert.Assert(false, "GetMEQTypeName can only be called with an MEQ EffectsRackType");
            return string.Empty;
        }

        public static int GetMeqNumSections(EffectsRackType meqType)
        {
            switch (meqType)
            {
                case EffectsRackType.MEQ8: return 8;
                case EffectsRackType.MEQ16: return 16;
                case EffectsRackType.MEQ24: return 24;
            }
            // Returns 0 sections for a type that is not MEQ, so any per-section loop runs zero
            // times.
            PriroraAssert.Assert(false, "GetMEQNumSections can only be called with an MEQ EffectsRackType");
            return 0;
        }

        public static IEnumerable<EffectsRackType> AutoGainEffectsRackTypes
        {
            get
            {
                // None of the AutoGain types appear in effectsRackTypes.
                yield return EffectsRackType.AutoGain4;
                yield return EffectsRackType.AutoGain8;
                yield return EffectsRackType.AutoGain12;
                yield return EffectsRackType.AutoGain16;
                yield return EffectsRackType.AutoGain24;
            }
        }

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
            // Returns 0 for a type that is not AutoGain, which makes GetAutoGainPages return 0
            // pages as well.
            PriroraAssert.Assert(false, "GetAutoGainSize can only be called with an AutoGain EffectsRackType");
            return 0;
        }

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

        public static int GetAutoGainPages(EffectsRackType autoGainType)
        {
            // Page count is the size divided by 8, rounded up, so each page holds at most 8
            // controls: AutoGain12 gives 12/8 = 1 plus 1 for the remainder of 4, so 2 pages;
            // AutoGain16 gives exactly 2; AutoGain4 gives 0 plus 1, so 1.
            var numPages = GetAutoGainSize(autoGainType)/8;
            // in case of the remainder, add another page
            if (GetAutoGainSize(autoGainType) % 8 != 0)
            {
                ++numPages;
            }
            return numPages;
        }

        public static IEnumerable<EffectsRackType> DynamicEQEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.DynamicEQ;
                yield return EffectsRackType.DynamicEQ1;
                yield return EffectsRackType.DynamicEQ2;
            }
        }

        public static int GetDynamicEQNumBands(EffectsRackType dynamicEQType)
        {
            switch (dynamicEQType)
            {
                // Band counts do not follow declaration order: plain DynamicEQ has 4 bands,
                // DynamicEQ2 has 2 and DynamicEQ1 has 1.
                case EffectsRackType.DynamicEQ: return 4;
                case EffectsRackType.DynamicEQ2: return 2;
                case EffectsRackType.DynamicEQ1: return 1;
            }
            PriroraAssert.Assert(false, "GetDynamicEQNumBands can only be called with a Dynamic EQ EffectsRackType");
            return 0;
        }

        public static IEnumerable<EffectsRackType> ParametricEQEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.ParametricEQ;
                yield return EffectsRackType.Parametric6EQ;
            }
        }

        public static string GetParametricEQTypeName(EffectsRackType parametricEQType)
        {
            switch (parametricEQType)
            {
                case EffectsRackType.ParametricEQ: return "ParametricEQ";
                case EffectsRackType.Parametric6EQ: return "Parametric6EQ";
            }
            // Unlike the other name lookups, an unknown type returns an empty string here without
            // asserting.
            return string.Empty;
        }

        public static int GetParametricEQNumBands(EffectsRackType parametricEQType)
        {
            switch (parametricEQType)
            {
                case EffectsRackType.ParametricEQ: return 10;
                case EffectsRackType.Parametric6EQ: return 6;
            }
            // An unknown type returns 0 bands without asserting, so a caller looping over the
            // bands does nothing.
            return 0;
        }

        public static string GetDynamicEQTypeName(EffectsRackType dynamicEQType)
        {
            switch (dynamicEQType)
            {
                case EffectsRackType.DynamicEQ: return "DynamicEQ";
                case EffectsRackType.DynamicEQ2: return "DynamicEQ2";
                case EffectsRackType.DynamicEQ1: return "DynamicEQ1";
            }
            PriroraAssert.Assert(false, "GetDynamicEQTypeName can only be called with a Dynamic EQ EffectsRackType");
            return string.Empty;
        }

        public static IEnumerable<EffectsRackType> MatrixMixerEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.MixerMatrix;
                yield return EffectsRackType.MonitorMatrix;
            }
        }

        public static int GetMatrixMixerMaxSize(EffectsRackType matrixMixerType)
        {
            // Only MonitorMatrix is 8; every other value, including types that are not matrix
            // mixers, falls through to 16 without an assert.
            return matrixMixerType == EffectsRackType.MonitorMatrix ? 8 : 16;
        }

        public static IEnumerable<EffectsRackType> MultiTapDelayEffectsRackTypes
        {
            get
            {
                yield return EffectsRackType.MultiTapDelay;
                yield return EffectsRackType.Multi4TapDelay;
                yield return EffectsRackType.Multi2TapDelay;
            }
        }

        public static int GetMultiTapDelayNumTaps(EffectsRackType multiTapType)
        {
            switch (multiTapType)
            {
                // The unnumbered MultiTapDelay has 6 taps, more than the numbered 4-tap and 2-tap
                // variants.
                case EffectsRackType.MultiTapDelay: return 6;
                case EffectsRackType.Multi4TapDelay: return 4;
                case EffectsRackType.Multi2TapDelay: return 2;
            }
            PriroraAssert.Assert(false, "GetMultiTapDelayNumTaps can only be called with a MultiTapDelay EffectsRackType");
            return 0;
        }

        public static string GetMultiTapDelayTypeName(EffectsRackType multiTapType)
        {
            switch (multiTapType)
            {
                case EffectsRackType.MultiTapDelay: return "MultiTapDelay";
                case EffectsRackType.Multi4TapDelay: return "Multi4TapDelay";
                case EffectsRackType.Multi2TapDelay: return "Multi2TapDelay";
            }
            PriroraAssert.Assert(false, "GetMultiTapDelayTypeName can only be called with a MultiTapDelay EffectsRackType");
            return string.Empty;
        }

        public static IEnumerable<EffectsRackType> ReverbHallEffectsRackTypes
        {
            get
            {
                // ReverbHall appears here but not in effectsRackTypes, while the five named halls
                // appear in both lists.
                yield return EffectsRackType.ReverbHall;
                yield return EffectsRackType.ReverbHallRecordingRoom;
                yield return EffectsRackType.ReverbHallStadium;
                yield return EffectsRackType.ReverbHallCathedral;
                yield return EffectsRackType.ReverbHallTight;
                yield return EffectsRackType.ReverbHallAmbient;
            }
        }

        public static string GetReverbHallTypeName(EffectsRackType reverbHallType)
        {
            switch (reverbHallType)
            {
                case EffectsRackType.ReverbHall: return "ReverbHall";
                case EffectsRackType.ReverbHallRecordingRoom: return "ReverbHallRecordingRoom";
                case EffectsRackType.ReverbHallStadium: return "ReverbHallStadium";
                case EffectsRackType.ReverbHallCathedral: return "ReverbHallCathedral";
                case EffectsRackType.ReverbHallTight: return "ReverbHallTight";
                case EffectsRackType.ReverbHallAmbient: return "ReverbHallAmbient";
            }
            PriroraAssert.Assert(false, "GetReverbHallTypeName can only be called with a ReverbHall EffectsRackType");
            return string.Empty;
        }

        public static int GetMatrixMixerSize(EffectsRackType type)
        {
            // Gives the same answer as GetMatrixMixerMaxSize for every input: 8 for MonitorMatrix,
            // 16 for anything else.
            return type == EffectsRackType.MonitorMatrix ? 8 : 16;
        }

        public static int GetMatrixMixerMaxNumDisplayedOutputs(EffectsRackType type)
        {
            // Caps the displayed outputs at 12, so MonitorMatrix shows all 8 while a 16-wide
            // matrix shows only 12.
            return Math.Min(GetMatrixMixerSize(type), 12);
        }

        protected override void BuildControlGroups()
        {
            // Builds every control group once for each channel-view location and once more for the
            // FX rack, and the location is appended to each group name so that the names stay
            // distinct.
            foreach (var location in AssignerControlLocationHelper.GetChannelViewControlLocations().Concat(new[] { AssignerControlLocation.FXRack }))
            {
                BuildOverallDspControlGroup(location);
                BuildMeterControlGroup(location);
                BuildRackControlGroup(location);
                BuildSlotControlGroups(location);
                SearchControl(location);
                QuotePartition(location);

                BuildEffectsContainerControlGroups(location);
            }
        }

        protected override void BuildFunctionGroups()
        {
            BuildOverallDspFunctionGroup();
            BuildMeterFunctionGroups();
            BuildRackFunctionGroup();
            ListDomain();
            DisposeDialog();

            BuildEffectsContainerFunctionGroups();
        }

        protected override void BuildHelperFunctions()
        {
            GraphicsAssignerLib.EffectFunctionGroup.RackObjectBuilder.RegisterCallbackWhenRackObjectUsedForFirstTime(CopyToolbar);
            ClearNetwork();
        }

        protected ControlGroupId GetControlGroupId(string controlGroupName, int index = 0)
        {
            // Every control group built here uses the RackFx regularity with 1 as its third
            // argument; only the name and index change.
            return new ControlGroupId(controlGroupName, AssignerRegularity.RackFx, 1, index);
        }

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

        private void BuildOverallDspFunctionGroup()
        {
            // These whole-rack usage figures are registered under the Ignition regularity with
            // zero indices, so there is one set for the whole console rather than one per slot.
            new FunctionGroup("FXOverallDspFunctions", AssignerRegularity.Ignition)
            .AddFunction("FXRackMaxSlotsAllowedInUse", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackMaxSlotsAllowedDsp", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackNumSlotsInUse", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackNumSlotsWithDsp", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXRackDspUsed", AssignerRegularity.Ignition, 0, 0)
            .AddFunction("FXTypeDspUsed", AssignerRegularity.Ignition, 0, 0);
        }

        private void BuildMeterControlGroup(AssignerControlLocation location)
        {
            var group = new ControlGroup(GetControlGroupId("FXMeters" + location), location);
            group.AddControl("FXInputMeter")
            .AddControl("FXOutputMeter");
        }

        private void BuildMeterFunctionGroups()
        {
            // Creates one meter function group per FX slot, published to the Core location, with
            // an input and an output meter in each.
            var groups = GetFunctionGroupSpecifiers(AssignerRegularity.FxSlotNumber);

            foreach (var group in groups.Select(g => g.PublishQueue(AssignerFunctionLocation.Core)))
            {
                group.AddFunction("InputMeter")
                    .AddFunction("OutputMeter");
            }
        }

        private void BuildRackControlGroup(AssignerControlLocation location)
        {
            var group = new ControlGroup(GetControlGroupId("RackControls" + location), location);

            // Rack numbers start at 1 and run up to the highest FxRackType value, so every rack
            // gets a name, a number and a solo button control.
            foreach (var i in Enumerable.Range(1, AssignerRegularityHelper.Max(AssignerRegularity.FxRackType)))
            {
                // For rack 3 this gives the control names "FXRack3.RackName", "FXRack3.RackNumber"
                // and "MiscFXSolo3".
                var selectionStem = "FXRack" + i;
                var rackName = selectionStem + ".RackName";
                var rackNumber = selectionStem + ".RackNumber";
                var soloButton = "MiscFXSolo" + i;

                group.AddControl(rackName)
                    .AddControl(rackNumber)
                    .AddControl(soloButton);
            }

            // FXList is added only once, after the per-rack loop, so it belongs to the group as a
            // whole and not to any one rack.
            group.AddControl("FXList");
        }

        private void BuildRackFunctionGroup()
        {
            var group = new FunctionGroup("RackFunctions", AssignerRegularity.Fx, 1);

            // Uses the same 1-based range as BuildRackControlGroup, so the functions added for
            // rack i line up with the controls added for rack i.
            foreach (var i in Enumerable.Range(1, AssignerRegularityHelper.Max(AssignerRegularity.FxRackType)))
            {
                group
                .AddFunction("Name", AssignerRegularity.FxRackType, i, 0)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("0" + i))
                .AddFunction("SoloBusAssignment", AssignerRegularity.FxRackType, i, 0);
            }

            // Available processing is a single Ignition-level function, added once outside the
            // per-rack loop.
            group.AddFunction("FXRackAvailableProcessing", AssignerRegularity.Ignition, 0, 0);
        }

        private void BuildSlotControlGroups(AssignerControlLocation location)
        {
            var group = new ControlGroup(GetControlGroupId("FXSlots" + location), location);

            // Add a control group per slot, linking the slot's controls and its button groups.
            foreach (var slot in GetControlGroupSpecifiers(AssignerRegularity.FxSlotNumber))
            {
                // Each slot's id combines the slot specifier with a location-suffixed name, so the
                // same slot at different locations gets separate groups.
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
