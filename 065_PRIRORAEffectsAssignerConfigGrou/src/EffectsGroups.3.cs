using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Returns null for any rack type not listed below, so callers must handle a missing group.
        /// Cases that share one builder pass drContent through, so that builder can tell the
        /// variants apart.
        /// </summary>
        private FunctionGroup DetachAspect(EffectsRackType drContent, FunctionGroupSpecifier viewHost)
        {
            switch (drContent)
            {
                case EffectsRackType.AllpassRegs:
                    return SaveRegistry(viewHost);
                case EffectsRackType.AudioSourceParams:
                    return FormatActivator(viewHost);
                case EffectsRackType.AudioSourceRegs:
                    return FormatContext(viewHost);
                case EffectsRackType.AudioSourceMute:
                    return ExtractStream(viewHost);
                case EffectsRackType.BinauralEncodingParams:
                    return CloseDockingPane(viewHost);
                case EffectsRackType.ChannelsQueryItem:
                    return HideSymbol(viewHost);
                case EffectsRackType.AllpassParams:
                    return EditCommand(viewHost);
                // Emigrator and Decopro share one builder, and the rack type decides the decoder
                // variant.
                case EffectsRackType.BinauralCommonRegsEmigrator:
                case EffectsRackType.BinauralCommonRegsDecopro:
                    return RegisterTemplate(viewHost, drContent);
                case EffectsRackType.ChannelsParams:
                    return InsertPage(viewHost);
                case EffectsRackType.AudioSourceAssignment:
                    return RemoveEditor(viewHost);
                // All loudspeaker encoding variants go to SaveFunction except D360 and D1080,
                // which have their own builders further down.
                case EffectsRackType.LoudspeakerEncodingCommonRegs:
                case EffectsRackType.LoudspeakerEncodingCommonRegsFoa:
                case EffectsRackType.LoudspeakerEncodingCommonRegsMixOrder:
                    return SaveFunction(viewHost, drContent);
                case EffectsRackType.BinauralBeamRegs:
                    return AllocateReference(viewHost);
                case EffectsRackType.AudioSourceEq:
                    return RegisterPane(viewHost);
                case EffectsRackType.ServerConfigComboBoxSpeakerFormItemsQuery:
                    return ResolveImage(viewHost);
                case EffectsRackType.DepthFormatRegs:
                    return DeployDialog(viewHost);
                case EffectsRackType.DepthFormatParams:
                    return RegisterXmlFile(viewHost);
                case EffectsRackType.AudioSourceDelayRegs:
                    return InsertMenu(viewHost);
                case EffectsRackType.ApparentSourceReverbRegs:
                    return QuotePage(viewHost);
                case EffectsRackType.ApparentSourceGainParams:
                    return IncreaseDeployment(viewHost);
                case EffectsRackType.BinauralBeamParams:
                    return InsertPackage(viewHost);
                // Params, Regs and the MIT Regs variant of the HRTF data share one builder keyed
                // on the rack type.
                case EffectsRackType.BinauralHrtfDataParams:
                case EffectsRackType.BinauralHrtfDataRegs:
                case EffectsRackType.BinauralHrtfDataRegsMit:
                    return CopyPackage(viewHost, drContent);
                case EffectsRackType.PlatformConfigRegs:
                    return FreeNetwork(viewHost);
                case EffectsRackType.PlatformConfigParams:
                    return PrintForm(viewHost);
                case EffectsRackType.ApparentSourceShelvingRegs:
                    return LoadTreeNode(viewHost);
                case EffectsRackType.ApparentSourceGainAutomaticRegs:
                    return ShowCondition(viewHost);
                case EffectsRackType.OrderItemsQuery:
                    return RemoveDirectory(viewHost);
                case EffectsRackType.PremixRegs:
                    return RegisterDialog(viewHost);
                case EffectsRackType.ApparentSourceRegs:
                    return ClearStub(viewHost);
                case EffectsRackType.AudioSourceParamsPackage:
                    return CopyCommand(viewHost);
                case EffectsRackType.AudioSourceAssignmentPackage:
                    return SelectAspect(viewHost);
                case EffectsRackType.AudioSourceInsert:
                    return FormatOptions(viewHost);
                case EffectsRackType.LoudspeakerEncodingCommonRegsD360:
                    return CloneProcess(viewHost);
                case EffectsRackType.LoudspeakerDecodingCommonRegsD360:
                    return PublishDrive(viewHost);
                case EffectsRackType.AudioXmlConfigurationFileRegs:
                    return LoadConnection(viewHost);
                case EffectsRackType.AudioSourceDelayClearRegs:
                    return RemoveStore(viewHost);
                case EffectsRackType.LcrSpeakerPairRegsMixOrder:
                case EffectsRackType.LcrSpeakerPairRegs:
                    return AttachCondition(viewHost, drContent);
                case EffectsRackType.BinauralRoomCharacterRegs:
                case EffectsRackType.BinauralRoomCharacterRegsV2:
                case EffectsRackType.BinauralRoomCharacterRegsFoa:
                    return CleanFunction(viewHost, drContent);
                case EffectsRackType.PlatformInfoParams:
                    return PrintCommand(viewHost);
                case EffectsRackType.BinauralEncodingCommonRegs:
                    return RebuildToolbar(viewHost);
                case EffectsRackType.AudioSourceOutput:
                case EffectsRackType.AudioSourceOutputChannel:
                case EffectsRackType.AudioSourceOutputStream:
                    return QuoteFunction(viewHost, drContent);
                case EffectsRackType.ChannelsRegs:
                case EffectsRackType.ChannelsRegsExtended:
                    return JoinResource(viewHost, drContent);
                case EffectsRackType.PlatformInfoRegs:
                    return JoinDevice(viewHost);
                case EffectsRackType.AudioSourceRegsMeter:
                    return ClearPath(viewHost);
                case EffectsRackType.PhaseInvertParams:
                    return HideTextFile(viewHost);
                case EffectsRackType.LoudspeakerEncodingCommonRegsD1080:
                    return SortView(viewHost);
                // The package form of the allpass parameters uses a different builder from
                // AllpassParams.
                case EffectsRackType.AllpassParamsPackage:
                    return PrintXmlFile(viewHost);
                case EffectsRackType.LoudspeakerDecodingRegsD360:
                    return OpenEmulator(viewHost);
                case EffectsRackType.MonitoringLayoutRawRegs:
                    return SortIcon(viewHost);
                // All five navigation actions share NavigateDatabase, and the rack type says which
                // move is meant.
                case EffectsRackType.ChannelsQueryNavigateStart:
                case EffectsRackType.ChannelsQueryNavigateEnd:
                case EffectsRackType.ChannelsQueryNavigatePgDn:
                case EffectsRackType.ChannelsQueryNavigatePgUp:
                case EffectsRackType.ChannelsQueryNavigateMove:
                    return NavigateDatabase(viewHost, drContent);
                case EffectsRackType.BinauralRoomCharacterParamsAmsterdam:
                    return HidePage(viewHost);
                case EffectsRackType.AudioSourceReverbParamsSend:
                case EffectsRackType.AudioSourceReverbTailParamsSend:
                    return SplitReference(viewHost, drContent);
                case EffectsRackType.ChannelsRegsUsed:
                    return ToggleStream(viewHost);
                case EffectsRackType.PlatformConfigLayoutItemParams:
                    return CloneSolution(viewHost);
                case EffectsRackType.BinauralLsParamsMit:
                    return ExtractProcess(viewHost);
                case EffectsRackType.BinauralHpParamsMit:
                    return UncheckTextFile(viewHost);
                case EffectsRackType.ApparentSourceRecordingRegs:
                    return InsertMemory(viewHost);
                case EffectsRackType.BinauralCommonRegsDecoproSpeakers:
                    return CopyMenuItem(viewHost);
                case EffectsRackType.BinauralHeadParams:
                    return QuoteServer(viewHost);
                case EffectsRackType.ChannelsRegsDecode:
                    return CloseAction(viewHost);
                case EffectsRackType.PlatformConfigOutputAssignmentSelection:
                    return ShowSolution(viewHost);
                case EffectsRackType.MonitoringLayoutParamsDetailed:
                    return ShowMenu(viewHost);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lists the allpass controls under the viewHost prefix. Entries under ".AllPass." are
        /// nested below the allpass display element, while the others sit directly under viewHost.
        /// The group id uses index 0, so a second allpass group built from the same notesInitial
        /// would get the same id.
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
        /// Builds the 14 allpass functions. They sit in the same order as the 14 controls in
        /// CheckWindow, so the two lists line up one to one by position. For example,
        /// AllPassTypeSecondOrder pairs with AllPassOrder, AllPassPolarity with AllPassPhase,
        /// AllPassIn with AllPassInLed, and LedOnId with AllPassSelected. Adding, removing or
        /// reordering an entry on either side shifts the pairing of every later entry, so both
        /// lists must change together.
        /// </summary>
        private FunctionGroup SaveRegistry(FunctionGroupSpecifier notesInitial) =>
            new EffectFunctionGroup(notesInitial.ToFunctionGroupId("FxAllPass"), EffectsRackType.AllpassRegs, "AllPass.Visible")
                .AddFunction("AllPassFreq", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(notesInitial, EffectsRackType.AllpassRegs, "AllPassFreq", 1))
                .AddFunction("AllPassQ", AssignerRegularity.Continuous, 0, 1, AssignerFunctionLocation.NoFeedback)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(notesInitial, EffectsRackType.AllpassRegs, "AllPassQ", 1))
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
        /// Lists the ambisonic decoder controls, using index 0 for the group id. Each run of names
        /// is one set of alternatives: FuMa or ACN order, three normalisations, multi-speaker or
        /// binaural output, three decoder types, seven virtual speaker layouts (four 2D, three 3D),
        /// two HRTF data sets and four shelf frequencies. A new option goes next to its own set.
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
