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
        private void ListDomain()
        {
            // The parent group holds one nested slot group per specifier. The arguments 1 and 0
            // are passed as given.
            var functionGroup0 = new FunctionGroup("FXSlotsFunctions", AssignerRegularity.Group, 1, 0);
            // One child group is made per specifier from GetFunctionGroupSpecifiers(All). Each
            // child's id comes from the specifier, so the slot, image and route-button groups are
            // kept apart for each regularity.
            foreach (var fxFunctions in GetFunctionGroupSpecifiers(AssignerRegularity.All))
            {
                // The image, in, out and key groups are nested under the per-specifier slot group
                // rather than under the parent. Each of them matches a child control group that
                // SearchControl builds.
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

        private void QuotePartition(AssignerControlLocation controlLocation)
        {
            // Only the dialog scroller gets the effects slot routing group, which carries both the
            // slot content and the slave controls. Channel-view locations get the insert routing
            // group instead, which has slot content only.
            if (controlLocation == AssignerControlLocation.DialogScroller)
            {
                new ControlGroup($"EffectsRackSlotRouting{controlLocation}", AssignerRegularity.Int, 1, 0, controlLocation)
                    .AddControl("EffetcsRackSlotRouting.RackSlotContent")
                    .AddControl("EffetcsRackSlotRouting.SlaveRegular");
            }
            else if (AssignerControlLocationHelper.IsAChannelViewLocation(controlLocation))
            {
                // The id joins the location name to the prefix, so each channel-view location gets
                // its own distinct group.
                new ControlGroup("InsertRackSlotRouting" + controlLocation, AssignerRegularity.Int, 1, 0, location: controlLocation)
                    .AddControl("Insert.RackSlotContent");
            }
            else
            {
                // Any other location is an unsupported call. This only asserts; no group is built
                // for that location.
                PriroraAssert.Assert(false, "EffectsGroups.BuildEffectsRackSlotRoutingControlGroups called with unsupported controlLocation: " + controlLocation);
            }
        }


        private void DisposeDialog()
        {
            // A routing function group is built for each specifier, and there are two kinds.
            // Effects routing has content and EffectSlave, matching the scroller controls in
            // QuotePartition. Insert routing has content only, matching the channel-view controls.
            foreach (var fxDialogs in GetFunctionGroupSpecifiers(AssignerRegularity.All))
            {
                new FunctionGroup(fxDialogs.ToFunctionGroupId("EffectsRackSlotRouting.Functions"))
                    .AddFunction("FXRackSlotContent", location: AssignerFunctionLocation.PageMenu)
                    .AddFunction("EffectSlave");

                new FunctionGroup(fxDialogs.ToFunctionGroupId("InsertRackSlotRouting.Functions"))
                    .AddFunction("FXRackSlotContent", location: AssignerFunctionLocation.PageMenu);
            }
        }

        private void SearchControl(AssignerControlLocation controlLocation)
        {
            // All ids here take index 0 and add the location to the name, so calling this once per
            // location gives separate groups. The dummy control comes first, and the order of the
            // controls below it is kept.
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

        protected void BuildEffectsContainerControlGroups(AssignerControlLocation controlLocation)
        {
            // The container id is built from the location, so one container exists per location.
            // Every control path inside it starts with the view-model prefix.
            var effectsContainer = new ControlGroup(GetControlGroupId("EffectsContainer" + controlLocation, 0), controlLocation);
            var prefix = "EffectsContainerVM.";
            effectsContainer
                .AddControl(prefix + "SelectedEffect.FXSlotAssignment")
                .AddControl(prefix + "DSPDeallocated")
                .AddControl(prefix + "FxDsp.SelectedFX")
                .AddControlGroup(new ControlGroup(GetControlGroupId("EffectButtons" + controlLocation, 0), controlLocation)
                    .AddControl(prefix + "SelectedEffect.InState")
                    .AddControl(prefix + "SelectedEffect.FxReset"))
                .AddControl(prefix + "SlaveRegularSet");

            // The per-rack-type groups are added after the common controls, so they always follow
            // them inside the container, one per entry in pathToken, in the order pathToken gives.
            foreach (var effectsRack in pathToken)
            {
                effectsContainer.AddControlGroup(SortPage(effectsRack, controlLocation));
            }

        }

        protected void BuildEffectsContainerFunctionGroups()
        {
            foreach (var fxFunctions in GetFunctionGroupSpecifiers(AssignerRegularity.All))
            {
                // A function group is built for each specifier. Its id comes from that specifier,
                // and its common functions go before the per-rack groups added in the loop below.
                var functionGroup = new FunctionGroup(fxFunctions.ToFunctionGroupId("FXFunctions"));

                functionGroup
                    .AddFunction("FXSlots.SelectedRegular", AssignerRegularity.LongInt, 0, 0, AssignerFunctionLocation.ExecuteMenu)
                    .AddFunction("DSPDeallocated", location: AssignerFunctionLocation.PageMenu)
                    .AddFunction("FXRackSlotContent", location: AssignerFunctionLocation.PageMenu)
                    .AddFunctionGroup(new EffectFunctionGroup(fxFunctions.ToFunctionGroupId("EffectButtonsFunctions"), EffectsRackType.None)
                        .AddFunction("EffectIn()", AssignerRegularity.Bool, 0, 0, AssignerFunctionLocation.PageMenu)
                        .AddFunction("EffectReset()", AssignerRegularity.Bool, 0, 0, AssignerFunctionLocation.PageMenu))
              .AddFunction("EffectSlave");

                // This mirrors the per-rack control groups in BuildEffectsContainerControlGroups:
                // both loop over pathToken, so each rack type gets a function group for every
                // specifier as well as a control group.
                foreach (var effectsRack in pathToken)
                {
                    functionGroup.AddFunctionGroup(DetachAspect(effectsRack, fxFunctions));
                }

            }
        }

        private ControlGroup SortPage(EffectsRackType rackType, AssignerControlLocation controlLocation)
        {
            // containerPrefix and name both start from the same rack-type group name.
            // containerPrefix is the view-model path that the rack's controls bind under, while
            // name adds the location so that each location gets its own group id.
            var containerPrefix = "EffectsContainerVM." + EffectsRackTypeEx.GetEffectsRackTypeControlGroupName(rackType);
            var name = EffectsRackTypeEx.GetEffectsRackTypeControlGroupName(rackType) + controlLocation;

            // Several rack types share one builder through fall-through cases. Where the builder
            // also takes rackType, it tells the shared types apart itself; the others get
            // identical layouts.
            switch (rackType)
            {
                case EffectsRackType.DetachAction: return CheckWindow(name, containerPrefix, controlLocation);
                case EffectsRackType.ResolveStore: return ResolveStore(name, containerPrefix, controlLocation);
                case EffectsRackType.RebuildAction: return RebuildAction(name, containerPrefix, controlLocation);
                case EffectsRackType.ConnectNetwork: return ConnectNetwork(name, containerPrefix, controlLocation);
                case EffectsRackType.HideProcess: return HideProcess(name, containerPrefix, controlLocation);
                case EffectsRackType.UnregisterActivator: return UnregisterActivator(name, containerPrefix, controlLocation);
                case EffectsRackType.AllocateStore: return AllocateStore(name, containerPrefix, controlLocation);
                case EffectsRackType.JoinFile:
                case EffectsRackType.JoinIcon: return JoinIcon(name, containerPrefix, controlLocation);
                case EffectsRackType.DetachRegistry: return DetachBookmark(name, containerPrefix, controlLocation);
                case EffectsRackType.OrderEmulator: return BatchBuildConfig(name, containerPrefix, controlLocation);
                case EffectsRackType.DeployActivity:
                case EffectsRackType.DeployCondition:
                case EffectsRackType.DeployFilter: return ToggleDeployment(name, containerPrefix, controlLocation, rackType);
                case EffectsRackType.HideIcon: return HideIcon(name, containerPrefix, controlLocation);
                case EffectsRackType.FreeActivity: return FreeActivity(name, containerPrefix, controlLocation);
                case EffectsRackType.UnregisterOutline: return UnregisterOutline(name, containerPrefix, controlLocation);
                case EffectsRackType.DisableDevice: return DisableDevice(name, containerPrefix, controlLocation);
                case EffectsRackType.JoinProcess: return JoinFile(name, containerPrefix, controlLocation);
                case EffectsRackType.CleanLine: return CleanLine(name, containerPrefix, controlLocation);
                case EffectsRackType.SearchDomain: return SearchDomain(name, containerPrefix, controlLocation);
                case EffectsRackType.JoinEmulator: return JoinEmulator(name, containerPrefix, controlLocation);
                case EffectsRackType.PrintImage: return PrintImage(name, containerPrefix, controlLocation);
                case EffectsRackType.SplitPage:
                case EffectsRackType.SplitPad:
                case EffectsRackType.SplitBoard: return SplitPage(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.SaveActivator: return SaveActivator(name, containerPrefix, controlLocation);
                case EffectsRackType.PublishFunction: return PublishFunction(name, containerPrefix, controlLocation);
                case EffectsRackType.DetachConfig: return DetachConfig(name, containerPrefix, controlLocation);
                case EffectsRackType.JoinActivity: return JoinProcess(name, containerPrefix, controlLocation);
                case EffectsRackType.SplitMenu: return SplitMenu(name, containerPrefix, controlLocation);
                case EffectsRackType.CleanBookmark: return CleanBookmark(name, containerPrefix, controlLocation);
                case EffectsRackType.ClearTextFile: return ClearTextFile(name, containerPrefix, controlLocation);
                case EffectsRackType.SelectProject: return DetachRegistry(name, containerPrefix, controlLocation);
                case EffectsRackType.FreeStream: return FreeStream(name, containerPrefix, controlLocation);
                case EffectsRackType.FormatDrive: return FormatDrive(name, containerPrefix, controlLocation);
                case EffectsRackType.ExtractIcon: return ExtractIcon(name, containerPrefix, controlLocation);
                case EffectsRackType.DisconnectProcess: return DisconnectProcess(name, containerPrefix, controlLocation);
                case EffectsRackType.FindDatabase: return FindDatabase(name, containerPrefix, controlLocation);
                case EffectsRackType.OpenForm: return OpenForm(name, containerPrefix, controlLocation);
                case EffectsRackType.JoinBuilder:
                case EffectsRackType.JoinNetlist: return JoinBuilder(name, containerPrefix, controlLocation, rackType);
                case EffectsRackType.EnablePalette:
                case EffectsRackType.EnableIcon:
                case EffectsRackType.EnableTreeNode: return EnableTreeNode(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.SplitBitmap: return SplitBitmap(name, containerPrefix, controlLocation);
                case EffectsRackType.ExitView: return ExitView(name, containerPrefix, controlLocation);
                case EffectsRackType.MergeContainer:
                case EffectsRackType.DeployConversion:
                case EffectsRackType.DeployConnection: return DeployCondition(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.FreeQueue:
                case EffectsRackType.DetachProperty: return FreeQueue(name, containerPrefix, rackType, controlLocation);
                case EffectsRackType.AllocateAspect: return AllocateAspect(name, containerPrefix, controlLocation);
                case EffectsRackType.AttachStub: return AttachStub(name, containerPrefix, controlLocation);
                case EffectsRackType.AttachNode: return AttachNode(name, containerPrefix, controlLocation);
                case EffectsRackType.IncreaseActivity: return IncreaseActivity(name, containerPrefix, controlLocation);
                case EffectsRackType.CheckPoint: return DetachAction(name, containerPrefix, controlLocation);
                case EffectsRackType.FindDirectory: return FindDirectory(name, containerPrefix, controlLocation);
                case EffectsRackType.RemoveFile: return RemoveFile(name, containerPrefix, controlLocation);
                case EffectsRackType.DisplayEffect:
                case EffectsRackType.DevelopSink:
                case EffectsRackType.UpdateOutline:
                case EffectsRackType.UpdateSetup:
                case EffectsRackType.ClearServer: return DeployConnection(name, containerPrefix, controlLocation);
                case EffectsRackType.UncheckAssembly: return UncheckAssembly(name, containerPrefix, controlLocation);
                case EffectsRackType.GenerateDevice:
                case EffectsRackType.GenerateSafety: return GenerateDevice(name, containerPrefix, controlLocation);
                case EffectsRackType.RebuildAssistant: return RebuildAssistant(name, containerPrefix, controlLocation);
                case EffectsRackType.TestState: return SelectProject(name, containerPrefix, controlLocation);
                case EffectsRackType.RenameFolder: return NavigateDrive(name, containerPrefix, controlLocation);
                case EffectsRackType.SplitTree: return ChangeConfig(name, containerPrefix, controlLocation);
                case EffectsRackType.FilterButton: return CopyEmulator(name, containerPrefix, controlLocation);
                case EffectsRackType.SortAttachment: return TestSymbol(name, containerPrefix, controlLocation);
                case EffectsRackType.OrderCommission: return OrderEmulator(name, containerPrefix, controlLocation);
                case EffectsRackType.ApplyFillet: return DeployActivator(name, containerPrefix, controlLocation);
                case EffectsRackType.CopyEditor: return CopyEditor(name, containerPrefix, controlLocation);
                case EffectsRackType.IncreaseToolbar: return IncreaseToolbar(name, containerPrefix, controlLocation);
                // Rack types with no case here yield null, and that null is what the container
                // loops pass on to AddControlGroup, so every new rack type needs its own case.
                default: return null;
            }
        }
    }
}
