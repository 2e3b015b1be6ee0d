/*
 * Builds the assigner groups for effects slots, slot routing and the effects container by creating
 * ControlGroup and FunctionGroup objects through fluent chains. Function groups are made once per
 * specifier from GetFunctionGroupSpecifiers(AssignerRegularity.FxSlotNumber), and control groups
 * once per AssignerControlLocation passed in. Several pairs mirror each other: the slot-routing
 * controls match the routing functions, the selected-slot controls match the slot functions, and
 * the container controls match the container functions. In each pair the per-rack-type children
 * come from the same effectsRackTypes sequence, with SortPage choosing a control builder for each
 * rack type.
 */
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups: GroupBuilder
    {
        /// <summary>
        /// Builds one parent group and, under it, a slot function group per specifier. The controls
        /// built by SearchControl have a matching set of sub-groups: image, in, out and key button.
        /// </summary>
        private void ListDomain()
        {
            // The parent is created with AssignerRegularity.Group; all per-specifier children are
            // attached to it, not created as standalone groups.
            var functionGroup0 = new FunctionGroup("FXSlotsFunctions", AssignerRegularity.Group, 1, 0);
            // One child group is made per specifier from GetFunctionGroupSpecifiers(FxSlotNumber). Each
            // child's id comes from the specifier, so the slot, image and route-button groups are
            // kept apart for each regularity.
            foreach (var fxFunctions in GetFunctionGroupSpecifiers(AssignerRegularity.FxSlotNumber))
            {
                // The chain is nested inside the outer AddFunctionGroup call. The four
                // AddFunctionGroup calls after "DSPDeallocated" are therefore chained on the
                // per-specifier child, not on functionGroup0. The selected-slot entry takes its Id
                // from FxSlotSelectionBlock.GetSelectedFunction, placed in the function editor.
                // The three route-name functions reuse the specifier's Regularity and Regular, so
                // each child's route names follow its own slot.
                functionGroup0.AddFunctionGroup(
                    new FunctionGroup(fxFunctions.ToFunctionGroupId("FXSlotFunction"))
                        .AddFunction(FxSlotSelectionBlock.GetSelectedFunction("FXSlots", fxFunctions.Regularity, fxFunctions.Regular, 0, AssignerFunctionLocation.FunctionEditor).Id)
                        .AddFunction("FXSlots.RackElement", index: 0)
                        .AddFunction("FXRackSlotContent", index: 0, location: AssignerFunctionLocation.PageMenu)
                        .AddFunction("Name", index: 0, location: AssignerFunctionLocation.PageMenu)
                        .AddFunction("DSPDeallocated", location: AssignerFunctionLocation.PageMenu)
                .AddFunctionGroup(new EffectFunctionGroup(fxFunctions.ToFunctionGroupId("FXImageFunctions"), EffectsRackType.None).AddFunction("FXRackSlotContent", index: 0, location: AssignerFunctionLocation.PageMenu)
                        .AddFunction("EffectIn()", AssignerRegularity.Bool, 0, 0, AssignerFunctionLocation.PageMenu))
                .AddFunctionGroup(new FunctionGroup(fxFunctions.ToFunctionGroupId("InButtonFunctions")).AddFunction("Input Route Names", fxFunctions.Regularity, fxFunctions.Regular, 0, AssignerFunctionLocation.PageMenu))
                .AddFunctionGroup(new FunctionGroup(fxFunctions.ToFunctionGroupId("OutButtonFunctions")).AddFunction("Output Route Names", fxFunctions.Regularity, fxFunctions.Regular, 0, AssignerFunctionLocation.PageMenu))
                .AddFunctionGroup(new FunctionGroup(fxFunctions.ToFunctionGroupId("KeyButtonFunctions")).AddFunction("Key Input Route Names", fxFunctions.Regularity, fxFunctions.Regular, 0, AssignerFunctionLocation.PageMenu)));
            }
        }

        /// <summary>
        /// Routes each location to at most one routing control group. It must be called only with
        /// the effects settings window or a channel-view location.
        /// </summary>
        private void QuotePartition(AssignerControlLocation controlLocation)
        {
            // Only the effects settings window gets the effects slot routing group, which carries both the
            // slot content and the slave controls. Channel-view locations get the insert routing
            // group instead, which has slot content only.
            if (controlLocation == AssignerControlLocation.EffectsSettingsWindow)
            {
                // The id uses interpolation and the insert branch uses concatenation; both give
                // the prefix followed by the location's name. Different locations therefore get
                // distinct ids.
                new ControlGroup($"EffectsRackSlotRouting{controlLocation}", AssignerRegularity.Int, 1, 0, controlLocation)
                    .AddControl("EffetcsRackSlotRouting.RackSlotContent")
                    .AddControl("EffetcsRackSlotRouting.SlaveRegular");
            }
            else if (AssignerControlLocationHelper.IsAChannelViewLocation(controlLocation))
            {
                new ControlGroup("InsertRackSlotRouting" + controlLocation, AssignerRegularity.Int, 1, 0, defaultLocation: controlLocation)
                    .AddControl("Insert.RackSlotContent");
            }
            else
            {
                // Any other location builds nothing and reaches this assertion, which reports the
                // location that was passed in.
                PriroraAssert.Assert(false, "EffectsGroups.BuildEffectsRackSlotRoutingControlGroups called with unsupported controlLocation: " + controlLocation);
            }
        }


        /// <summary>
        /// Builds, for every specifier, the two routing function groups that pair with
        /// QuotePartition's control groups. The effects group has slot content plus EffectSlave,
        /// like the slot content plus slave controls. The insert group has slot content only.
        /// </summary>
        private void DisposeDialog()
        {
            foreach (var fxDialogs in GetFunctionGroupSpecifiers(AssignerRegularity.FxSlotNumber))
            {
                // Both groups come from the same specifier, so their ids differ only by the
                // "EffectsRackSlotRouting" or "InsertRackSlotRouting" base passed to
                // ToFunctionGroupId.
                new FunctionGroup(fxDialogs.ToFunctionGroupId("EffectsRackSlotRouting.Functions"))
                    .AddFunction("FXRackSlotContent", location: AssignerFunctionLocation.PageMenu)
                    .AddFunction("EffectSlave");

                new FunctionGroup(fxDialogs.ToFunctionGroupId("InsertRackSlotRouting.Functions"))
                    .AddFunction("FXRackSlotContent", location: AssignerFunctionLocation.PageMenu);
            }
        }

        /// <summary>
        /// Builds the selected-slot control group for one location. Its sub-groups follow the same
        /// order as the functions made in ListDomain: image first, then in, out and key buttons.
        /// </summary>
        private void SearchControl(AssignerControlLocation controlLocation)
        {
            // Every id here is the base name plus the location, passed to GetControlGroupId with
            // 0. A second location gets its own set of groups. A repeated call for the same
            // location asks for the same ids again.
            new ControlGroup(GetControlGroupId("SelectedFXSlot" + controlLocation, 0), controlLocation)
                .AddDummyControl()
                .AddControl("FXSlotNo")
                .AddControl("FXLabel")
                .AddControl("FXName")
                .AddControl("DSPDeallocated")
                .AddControlGroup(new ControlGroup(GetControlGroupId("FXImage" + controlLocation, 0), controlLocation)
                    .AddControl("FXImage.SelectedFX")
                    .AddControl("FXImage.FxOnOff"))
                .AddControlGroup(new ControlGroup(GetControlGroupId("InButton" + controlLocation, 0), controlLocation)
                    .AddControl("InButton.Led"))
                .AddControlGroup(new ControlGroup(GetControlGroupId("OutButton" + controlLocation, 0), controlLocation)
                    .AddControl("OutButton.Led"))
                .AddControlGroup(new ControlGroup(GetControlGroupId("KeyButton" + controlLocation, 0), controlLocation)
                    .AddControl("KeyButton.Led"));
        }

        /// <summary>
        /// Builds the container control group for one location. It has common controls, an
        /// effect-buttons sub-group, and then one child per rack type from SortPage.
        /// </summary>
        protected void BuildEffectsContainerControlGroups(AssignerControlLocation controlLocation)
        {
            // The container is held in a variable, unlike the other groups, because the rack-type
            // loop below adds to it after the chain ends.
            var effectsContainer = new ControlGroup(GetControlGroupId("EffectsContainer" + controlLocation, 0), controlLocation);
            // SortPage builds its containerPrefix from this same string, so rack-type controls are
            // named under the same view-model root as the common controls.
            var prefix = "EffectsContainerVM.";
            // The common controls mirror the functions in BuildEffectsContainerFunctionGroups.
            // Slot assignment pairs with FXSlots.SelectedRegular, DSPDeallocated and SelectedFX
            // with DSPDeallocated and FXRackSlotContent, the InState/FxReset buttons with
            // EffectIn()/EffectReset(), and SlaveRegularSet with EffectSlave.
            effectsContainer
                .AddControl(prefix + "SelectedEffect.FXSlotAssignment")
                .AddControl(prefix + "DSPDeallocated")
                .AddControl(prefix + "FxDsp.SelectedFX")
                .AddControlGroup(new ControlGroup(GetControlGroupId("EffectButtons" + controlLocation, 0), controlLocation)
                    .AddControl(prefix + "SelectedEffect.InState")
                    .AddControl(prefix + "SelectedEffect.FxReset"))
                .AddControl(prefix + "SlaveRegularSet");

            // The per-rack-type groups are added after the common controls, so they always follow
            // them inside the container, one per entry in effectsRackTypes, in the order effectsRackTypes gives.
            foreach (var effectsRack in effectsRackTypes)
            {
                // SortPage returns null for a rack type that has no case in its switch. That null
                // is what gets passed to AddControlGroup here.
                effectsContainer.AddControlGroup(SortPage(effectsRack, controlLocation));
            }

        }

        /// <summary>
        /// Builds one container function group per specifier, matching the controls from
        /// BuildEffectsContainerControlGroups, then appends a function group per rack type.
        /// </summary>
        protected void BuildEffectsContainerFunctionGroups()
        {
            foreach (var fxFunctions in GetFunctionGroupSpecifiers(AssignerRegularity.FxSlotNumber))
            {
                // Kept in a variable so the rack-type loop can add to it after the chain.
                var functionGroup = new FunctionGroup(fxFunctions.ToFunctionGroupId("FXFunctions"));

                // EffectSlave is chained after the closing parentheses of the EffectFunctionGroup
                // argument. It is therefore added to the result of AddFunctionGroup, not to the
                // effect-buttons group, which holds only EffectIn() and EffectReset().
                functionGroup
                    .AddFunction("FXSlots.SelectedRegular", AssignerRegularity.LongInt, 0, 0, AssignerFunctionLocation.ExecuteMenu)
                    .AddFunction("DSPDeallocated", location: AssignerFunctionLocation.PageMenu)
                    .AddFunction("FXRackSlotContent", location: AssignerFunctionLocation.PageMenu)
                    .AddFunctionGroup(new EffectFunctionGroup(fxFunctions.ToFunctionGroupId("EffectButtonsFunctions"), EffectsRackType.None)
                        .AddFunction("EffectIn()", AssignerRegularity.Bool, 0, 0, AssignerFunctionLocation.PageMenu)
                        .AddFunction("EffectReset()", AssignerRegularity.Bool, 0, 0, AssignerFunctionLocation.PageMenu))
              .AddFunction("EffectSlave");

                // This mirrors the per-rack control groups in BuildEffectsContainerControlGroups:
                // both loop over effectsRackTypes, so each rack type gets a function group for every
                // specifier as well as a control group.
                foreach (var effectsRack in effectsRackTypes)
                {
                    // DetachAspect receives the specifier as well as the rack type, so its
                    // function group can differ for each slot specifier.
                    functionGroup.AddFunctionGroup(DetachAspect(effectsRack, fxFunctions));
                }

            }
        }

        /// <summary>
        /// Picks the control-group builder for one rack type and returns its group, or null for an
        /// unlisted type. Both strings come from GetEffectsRackTypeControlGroupName. If that name
        /// is N and the location is L, the group is named "N" followed by L's name, and its
        /// controls use the prefix "EffectsContainerVM.N".
        /// </summary>
        private ControlGroup SortPage(EffectsRackType rackType, AssignerControlLocation controlLocation)
        {
            var containerPrefix = "EffectsContainerVM." + EffectsRackTypeEx.GetEffectsRackTypeControlGroupName(rackType);
            var name = EffectsRackTypeEx.GetEffectsRackTypeControlGroupName(rackType) + controlLocation;

            // Most cases map one rack type to one builder. Where several case labels share a
            // builder, only some builders also get rackType. Those are the binaural renderer,
            // dynamic EQ, matrix mixer, MEq, multi-tap delay and parametric EQ builders, and the
            // argument sits before or after controlLocation depending on the builder.
            switch (rackType)
            {
                case EffectsRackType.AllPass: return CheckWindow(name, containerPrefix, controlLocation);
                case EffectsRackType.AmbisonicsDecoder: return ResolveStore(name, containerPrefix, controlLocation);
                case EffectsRackType.AmbisonicsDecoderNew: return RebuildAction(name, containerPrefix, controlLocation);
                case EffectsRackType.AmbisonicsEncoder: return ConnectNetwork(name, containerPrefix, controlLocation);
                case EffectsRackType.AmbisonicsTranscoder: return CreateAmbisonicsTranscoderControls(name, containerPrefix, controlLocation);
                case EffectsRackType.AmpCabinet: return CreateAmpCabControls(name, containerPrefix, controlLocation);
                case EffectsRackType.AutoBpm: return CreateAutoBpmControls(name, containerPrefix, controlLocation);
                // Long and short basic delay share CreateValueControls without rackType. They
                // differ only through name and containerPrefix, which come from each type's own
                // group name.
                case EffectsRackType.LongBasicDelay:
                case EffectsRackType.ShortBasicDelay: return CreateValueControls(name, containerPrefix, controlLocation);
                case EffectsRackType.BassAmp: return CreateDriveToneControls(name, containerPrefix, controlLocation);
                case EffectsRackType.BbcPpm: return BatchBuildConfig(name, containerPrefix, controlLocation);
                // The three binaural renderer sizes share one builder. rackType is passed last so
                // the builder can tell the sizes apart.
                case EffectsRackType.BinauralRendererLarge:
                case EffectsRackType.BinauralRendererMedium:
                case EffectsRackType.BinauralRendererSmall: return ToggleDeployment(name, containerPrefix, controlLocation, rackType);
                case EffectsRackType.BlitsGenerator: return HideIcon(name, containerPrefix, controlLocation);
                case EffectsRackType.BusComp: return FreeActivity(name, containerPrefix, controlLocation);
                case EffectsRackType.BandSplitChorus: return UnregisterOutline(name, containerPrefix, controlLocation);
                case EffectsRackType.GuitarChorus: return DisableDevice(name, containerPrefix, controlLocation);
                case EffectsRackType.StereoChorus: return JoinFile(name, containerPrefix, controlLocation);
                case EffectsRackType.VocalChorus: return CreateChorusStereoControls(name, containerPrefix, controlLocation);
                case EffectsRackType.DeEsser: return CreateDeEsserControls(name, containerPrefix, controlLocation);
                case EffectsRackType.DeNoiser: return CreateDeNoiserControls(name, containerPrefix, controlLocation);
                case EffectsRackType.DrawEq: return CreateDrawEqControls(name, containerPrefix, controlLocation);
                // The one-, two- and four-band dynamic EQs share SplitPage, which takes rackType
                // before controlLocation.
                case EffectsRackType.DynamicEqFourBand:
                case EffectsRackType.DynamicEqOneBand:
                case EffectsRackType.DynamicEqTwoBand: return SplitPage(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.Enhancer: return SaveActivator(name, containerPrefix, controlLocation);
                case EffectsRackType.FFTAnalyser: return PublishFunction(name, containerPrefix, controlLocation);
                case EffectsRackType.BandSplitFlanger: return DetachConfig(name, containerPrefix, controlLocation);
                case EffectsRackType.ClassicFlanger: return JoinProcess(name, containerPrefix, controlLocation);
                case EffectsRackType.EnvelopeFlanger: return SplitMenu(name, containerPrefix, controlLocation);
                case EffectsRackType.PanningFlanger: return CleanBookmark(name, containerPrefix, controlLocation);
                case EffectsRackType.FunctionGeneratorPlus: return ClearTextFile(name, containerPrefix, controlLocation);
                case EffectsRackType.Graphic: return DetachRegistry(name, containerPrefix, controlLocation);
                case EffectsRackType.JellyfishPhaseScope: return FreeStream(name, containerPrefix, controlLocation);
                case EffectsRackType.LissajousPhaseScope: return FormatDrive(name, containerPrefix, controlLocation);
                case EffectsRackType.ListenMicComp: return ExtractIcon(name, containerPrefix, controlLocation);
                case EffectsRackType.LoudnessMeter: return DisconnectProcess(name, containerPrefix, controlLocation);
                case EffectsRackType.LtRtDecoder: return FindDatabase(name, containerPrefix, controlLocation);
                case EffectsRackType.LtRtDownMixer: return OpenForm(name, containerPrefix, controlLocation);
                // Both matrix mixer sizes go to JoinBuilder, with rackType passed as the last
                // argument.
                case EffectsRackType.MatrixMixerL:
                case EffectsRackType.MatrixMixerS: return JoinBuilder(name, containerPrefix, controlLocation, rackType);
                // The 8-, 16- and 24-band MEq types share EnableTreeNode, with rackType passed
                // before controlLocation.
                case EffectsRackType.MEq16:
                case EffectsRackType.MEq24:
                case EffectsRackType.MEq8: return EnableTreeNode(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.DownMixer1: return SplitBitmap(name, containerPrefix, controlLocation);
                case EffectsRackType.MultiBandCompressor: return ExitView(name, containerPrefix, controlLocation);
                case EffectsRackType.TwoTapMultiTapDelay:
                case EffectsRackType.FourTapMultiTapDelay:
                case EffectsRackType.SixTapMultiTapDelay: return DeployCondition(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.Parametric6Eq:
                case EffectsRackType.Parametric10Eq: return FreeQueue(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.PhaserClassic: return MakePhaserClassicControlGroup(name, containerPrefix, controlLocation);
                case EffectsRackType.PingPongDelay: return AttachStub(name, containerPrefix, controlLocation);
                case EffectsRackType.PitchShifter: return AttachNode(name, containerPrefix, controlLocation);
                case EffectsRackType.RackGate: return IncreaseActivity(name, containerPrefix, controlLocation);
                case EffectsRackType.Reverb: return BuildEarlyReflectionControls(name, containerPrefix, controlLocation);
                case EffectsRackType.DegenVerb: return BuildReverbDegenControls(name, containerPrefix, controlLocation);
                case EffectsRackType.BuiltInGatedReverb: return MakeReverbGatedControlGroup(name, containerPrefix, controlLocation);
                // All five built-in hall reverb variants share BuildEarlyReflectionReverbControls
                // without rackType. Their groups differ only in name and prefix.
                case EffectsRackType.BuiltInHallReverbAmbient:
                case EffectsRackType.BuiltInHallReverbCathedral:
                case EffectsRackType.BuiltInHallReverbRecordingRoom:
                case EffectsRackType.BuiltInHallReverbStadium:
                case EffectsRackType.BuiltInHallReverbTight: return BuildEarlyReflectionReverbControls(name, containerPrefix, controlLocation);
                case EffectsRackType.BuiltInPlateReverb: return MakeReverbPlateControlGroup(name, containerPrefix, controlLocation);
                // Simple long and short delay share GenerateDevice without rackType, just like the
                // basic delay pair above.
                case EffectsRackType.SimpleLongDelay:
                case EffectsRackType.SimpleShortDelay: return GenerateDevice(name, containerPrefix, controlLocation);
                case EffectsRackType.SignalDetector: return RebuildAssistant(name, containerPrefix, controlLocation);
                case EffectsRackType.SplMeter: return MakeSplMeterControlGroup(name, containerPrefix, controlLocation);
                case EffectsRackType.DownMixer2: return NavigateDrive(name, containerPrefix, controlLocation);
                case EffectsRackType.StereoIdentGenerator: return ChangeConfig(name, containerPrefix, controlLocation);
                case EffectsRackType.Summer: return CopyEmulator(name, containerPrefix, controlLocation);
                case EffectsRackType.TapeEcho: return MakeTapeEchoControlGroup(name, containerPrefix, controlLocation);
                case EffectsRackType.Transient: return MakeTransientShaperControlGroup(name, containerPrefix, controlLocation);
                case EffectsRackType.TruePeakMeter: return MakePeakHoldMeterControlGroup(name, containerPrefix, controlLocation);
                case EffectsRackType.UpMixer: return CopyEditor(name, containerPrefix, controlLocation);
                case EffectsRackType.VHDSaturate: return IncreaseToolbar(name, containerPrefix, controlLocation);
                // A rack type without a case here yields null, so
                // BuildEffectsContainerControlGroups receives no group for it.
                default: return null;
            }
        }
    }
}
