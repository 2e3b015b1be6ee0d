/*
 * Chooses the assigner function-group builder for each effects rack type, and defines the AllPass
 * function group and two control groups. DetachAspect switches on the rack type and forwards the
 * specifier to one builder per type. Where several rack types share a builder, the rack type is
 * passed along as well. SaveRegistry builds the AllPass group through a fluent AddFunction chain
 * under the id "FxAllPass". CheckWindow and ResolveStore return control groups whose entries are
 * control paths made by joining a caller-supplied prefix to fixed suffixes.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Returns the function group for one rack type, built from the given specifier. Every
        /// listed case returns whatever its builder returns. A rack type not named in the switch
        /// gets null, so callers must allow for a missing group.
        /// </summary>
        private FunctionGroup DetachAspect(EffectsRackType drContent, FunctionGroupSpecifier viewHost)
        {
            // Most cases pass only the specifier. Types grouped under one builder also pass
            // drContent, so the builder knows which variant it is building.
            switch (drContent)
            {
                case EffectsRackType.AllPass:
                    // AllPass is built in this file by SaveRegistry, under the id "FxAllPass".
                    return SaveRegistry(viewHost);
                case EffectsRackType.AmbisonicsDecoder:
                    return FormatActivator(viewHost);
                case EffectsRackType.AmbisonicsDecoderNew:
                    return FormatContext(viewHost);
                case EffectsRackType.AmbisonicsEncoder:
                    return ExtractStream(viewHost);
                case EffectsRackType.AmbisonicsTranscoder:
                    // From this case on, builders of a single rack type take only the specifier,
                    // and the specifier is forwarded unchanged.
                    return CreateAmbisonicsTranscoderFunctions(viewHost);
                case EffectsRackType.AmpCabinet:
                    return CreateAmpCabFunctions(viewHost);
                case EffectsRackType.AutoBpm:
                    return CreateAutoBpmFunctions(viewHost);
                // The long and short basic delays share one builder, and the rack type names their
                // functions.
                case EffectsRackType.LongBasicDelay:
                case EffectsRackType.ShortBasicDelay:
                    return CreateValueFunctions(viewHost, drContent);
                case EffectsRackType.BassAmp:
                    return InsertPage(viewHost);
                case EffectsRackType.BbcPpm:
                    return RemoveEditor(viewHost);
                // The three binaural renderer sizes share SaveFunction, which names the functions
                // after the rack type.
                case EffectsRackType.BinauralRendererLarge:
                case EffectsRackType.BinauralRendererMedium:
                case EffectsRackType.BinauralRendererSmall:
                    return SaveFunction(viewHost, drContent);
                case EffectsRackType.BlitsGenerator:
                    return AllocateReference(viewHost);
                case EffectsRackType.BusComp:
                    return RegisterPane(viewHost);
                case EffectsRackType.BandSplitChorus:
                    return ResolveImage(viewHost);
                case EffectsRackType.GuitarChorus:
                    return DeployDialog(viewHost);
                case EffectsRackType.StereoChorus:
                    return CreateChorusStereoFunctions(viewHost);
                case EffectsRackType.VocalChorus:
                    return CreateChorusVocalFunctions(viewHost);
                case EffectsRackType.DeEsser:
                    return CreateDeEsserFunctions(viewHost);
                case EffectsRackType.DeNoiser:
                    return CreateDeNoiserFunctions(viewHost);
                case EffectsRackType.DrawEq:
                    return CreateDrawEqFunctions(viewHost);
                // The four-, one- and two-band dynamic EQs share one builder keyed on the rack
                // type.
                case EffectsRackType.DynamicEqFourBand:
                case EffectsRackType.DynamicEqOneBand:
                case EffectsRackType.DynamicEqTwoBand:
                    return CopyPackage(viewHost, drContent);
                case EffectsRackType.Enhancer:
                    return FreeNetwork(viewHost);
                case EffectsRackType.FFTAnalyser:
                    return PrintForm(viewHost);
                case EffectsRackType.BandSplitFlanger:
                    return LoadTreeNode(viewHost);
                case EffectsRackType.ClassicFlanger:
                    return ShowCondition(viewHost);
                case EffectsRackType.EnvelopeFlanger:
                    return RemoveDirectory(viewHost);
                case EffectsRackType.PanningFlanger:
                    return RegisterDialog(viewHost);
                case EffectsRackType.FunctionGeneratorPlus:
                    return ClearStub(viewHost);
                case EffectsRackType.Graphic:
                    return CopyCommand(viewHost);
                case EffectsRackType.JellyfishPhaseScope:
                    return SelectAspect(viewHost);
                case EffectsRackType.LissajousPhaseScope:
                    return FormatOptions(viewHost);
                case EffectsRackType.ListenMicComp:
                    return CloneProcess(viewHost);
                case EffectsRackType.LoudnessMeter:
                    return PublishDrive(viewHost);
                case EffectsRackType.LtRtDecoder:
                    return LoadConnection(viewHost);
                case EffectsRackType.LtRtDownMixer:
                    return RemoveStore(viewHost);
                case EffectsRackType.MatrixMixerL:
                case EffectsRackType.MatrixMixerS:
                    // The L and S matrix mixers share AttachCondition, which receives the rack
                    // type to tell them apart.
                    return AttachCondition(viewHost, drContent);
                case EffectsRackType.MEq16:
                case EffectsRackType.MEq24:
                case EffectsRackType.MEq8:
                    // The 16-, 24- and 8-band MEq variants share CleanFunction, keyed on the rack
                    // type passed with the specifier.
                    return CleanFunction(viewHost, drContent);
                case EffectsRackType.DownMixer1:
                    return PrintCommand(viewHost);
                case EffectsRackType.MultiBandCompressor:
                    return RebuildToolbar(viewHost);
                case EffectsRackType.TwoTapMultiTapDelay:
                case EffectsRackType.FourTapMultiTapDelay:
                case EffectsRackType.SixTapMultiTapDelay:
                    // The two-, four- and six-tap delays share QuoteFunction, and drContent says
                    // which tap count is meant.
                    return QuoteFunction(viewHost, drContent);
                case EffectsRackType.Parametric6Eq:
                case EffectsRackType.Parametric10Eq:
                    // The 6- and 10-band parametric EQs share MakeParametricEqGroup, which is
                    // given the rack type.
                    return MakeParametricEqGroup(viewHost, drContent);
                case EffectsRackType.PhaserClassic:
                    return MakePhaserClassicGroup(viewHost);
                case EffectsRackType.PingPongDelay:
                    return ClearPath(viewHost);
                case EffectsRackType.PitchShifter:
                    return HideTextFile(viewHost);
                case EffectsRackType.RackGate:
                    return SortView(viewHost);
                case EffectsRackType.Reverb:
                    return BuildReverbFunctions(viewHost);
                case EffectsRackType.DegenVerb:
                    return BuildReverbDegenFunctions(viewHost);
                case EffectsRackType.BuiltInGatedReverb:
                    return MakeReverbGatedFunctionGroup(viewHost);
                // All five hall reverbs share MakeReverbHallFunctionGroup, and the rack type says
                // which hall is meant.
                case EffectsRackType.BuiltInHallReverbAmbient:
                case EffectsRackType.BuiltInHallReverbCathedral:
                case EffectsRackType.BuiltInHallReverbRecordingRoom:
                case EffectsRackType.BuiltInHallReverbStadium:
                case EffectsRackType.BuiltInHallReverbTight:
                    return MakeReverbHallFunctionGroup(viewHost, drContent);
                case EffectsRackType.BuiltInPlateReverb:
                    return MakeReverbPlateFunctionGroup(viewHost);
                case EffectsRackType.SimpleLongDelay:
                case EffectsRackType.SimpleShortDelay:
                    // The long and short simple delays share SplitReference, keyed on the rack
                    // type.
                    return SplitReference(viewHost, drContent);
                case EffectsRackType.SignalDetector:
                    return ToggleStream(viewHost);
                case EffectsRackType.SplMeter:
                    return MakeSplMeterFunctionGroup(viewHost);
                case EffectsRackType.DownMixer2:
                    return ExtractProcess(viewHost);
                case EffectsRackType.StereoIdentGenerator:
                    return UncheckTextFile(viewHost);
                case EffectsRackType.Summer:
                    return InsertMemory(viewHost);
                case EffectsRackType.TapeEcho:
                    return MakeTapeEchoFunctionGroup(viewHost);
                case EffectsRackType.Transient:
                    return MakeTransientShaperFunctionGroup(viewHost);
                case EffectsRackType.TruePeakMeter:
                    return CloseAction(viewHost);
                case EffectsRackType.UpMixer:
                    return ShowSolution(viewHost);
                case EffectsRackType.VHDSaturate:
                    return ShowMenu(viewHost);
                // Any rack type not matched above, including values added to the enum later, ends
                // here and yields no group.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a control group listing the AllPass controls under the prefix viewHost. For
        /// example, the prefix "P" gives entries such as "P.AllpassFrequency" and
        /// "P.AllPass.AllPassQThumb". Because AddControl calls are chained and the last result is
        /// returned, the order of the calls is the order of the entries.
        /// </summary>
        private ControlGroup CheckWindow(string notesInitial, string viewHost, AssignerControlLocation eventTarget) =>
            new ControlGroup(GetControlGroupId(notesInitial, 0), eventTarget)
                .AddControl($"{viewHost}.AllpassFrequency")
                .AddControl($"{viewHost}.SelectAllpassFrequency")
                .AddControl($"{viewHost}.AllpassQ")
                .AddControl($"{viewHost}.SelectAllpassQ")
                .AddControl($"{viewHost}.AllPassOrder")
                .AddControl($"{viewHost}.AllPassPhase")
                .AddControl($"{viewHost}.AllPass.AllPassInLed")
                .AddControl($"{viewHost}.AllPass.AllPassGraphDisplay")
                .AddControl($"{viewHost}.AllPass.AllPassSelected")
                .AddControl($"{viewHost}.AllPass.AllPassFreqThumb")
                .AddControl($"{viewHost}.AllPass.AllPassQThumb")
                .AddControl($"{viewHost}.AllPass.AllPassFreq")
                .AddControl($"{viewHost}.AllPass.AllPassQ")
                .AddControl($"{viewHost}.AllPass.SecondOrderLed");

        /// <summary>
        /// Builds the AllPass function group. Its id comes from the specifier with "FxAllPass", it
        /// is tied to EffectsRackType.AllPass, and it is given the string "AllPass.Visible".
        /// </summary>
        private FunctionGroup SaveRegistry(FunctionGroupSpecifier notesInitial) =>
            new EffectFunctionGroup(notesInitial.ToFunctionGroupId("FxAllPass"), EffectsRackType.AllPass, "AllPass.Visible")
                .AddFunction("AllPassFreq", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(notesInitial, EffectsRackType.AllPass, "AllPassFreq", 1))
                .AddFunction("AllPassQ", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(notesInitial, EffectsRackType.AllPass, "AllPassQ", 1))
                .AddFunction("AllPassTypeSecondOrder", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction("AllPassPolarity", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.NoFeedback)
                .AddFunction("AllPassIn", AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.NoFeedback)
                .AddFunction("AllPassGraph", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction(LedOnId)
                .AddFunction("AllPassFreq", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction("AllPassQ", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction("AllPassFreq", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction("AllPassQ", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction("AllPassTypeSecondOrder", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback);

        /// <summary>
        /// Builds the control group for an ambisonics-style control set under the prefix viewHost.
        /// The id again uses index 0, so a caller passing the same notesInitial here and to
        /// CheckWindow gets the same id from GetControlGroupId for both groups.
        /// </summary>
        private ControlGroup ResolveStore(string notesInitial, string viewHost, AssignerControlLocation eventTarget) =>
            new ControlGroup(GetControlGroupId(notesInitial, 0), eventTarget)
                .AddControl($"{viewHost}.FuMaOrder")
                .AddControl($"{viewHost}.AcnOrder")
                .AddControl($"{viewHost}.NormFuMa")
                .AddControl($"{viewHost}.Norm3D")
                .AddControl($"{viewHost}.SemiNorm3D")
                .AddControl($"{viewHost}.Roll")
                .AddControl($"{viewHost}.SelectRoll")
                .AddControl($"{viewHost}.Pitch")
                .AddControl($"{viewHost}.SelectPitch")
                .AddControl($"{viewHost}.Yaw")
                .AddControl($"{viewHost}.SelectYaw")
                .AddControl($"{viewHost}.OutputTargetMultiSpeaker")
                .AddControl($"{viewHost}.OutputTargetBinaural")
                .AddControl($"{viewHost}.SelectMultiSpeakerTileControls")
                .AddControl($"{viewHost}.SelectBinauralTileControls")
                .AddControl($"{viewHost}.MultiSpeakerDecTypeEmigrator")
                .AddControl($"{viewHost}.MultiSpeakerDecTypeDecopro")
                .AddControl($"{viewHost}.MultiSpeakerDecTypeWigware")
                .AddControl($"{viewHost}.BinauralVirtualSpeakers2D4")
                .AddControl($"{viewHost}.BinauralVirtualSpeakers2D8")
                .AddControl($"{viewHost}.BinauralVirtualSpeakers2D12")
                .AddControl($"{viewHost}.BinauralVirtualSpeakers2D24")
                .AddControl($"{viewHost}.BinauralVirtualSpeakers3D6")
                .AddControl($"{viewHost}.BinauralVirtualSpeakers3D8")
                .AddControl($"{viewHost}.BinauralVirtualSpeakers3D12")
                .AddControl($"{viewHost}.BinauralHrtfDataMit")
                .AddControl($"{viewHost}.BinauralHrtfDataFhk")
                .AddControl($"{viewHost}.BinauralShelfFreq400")
                .AddControl($"{viewHost}.BinauralShelfFreq500")
                .AddControl($"{viewHost}.BinauralShelfFreq600")
                .AddControl($"{viewHost}.BinauralShelfFreq700");
    }
}
