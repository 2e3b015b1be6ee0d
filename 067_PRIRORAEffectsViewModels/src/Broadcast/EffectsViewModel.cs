/*
 * Builds the broadcast effects screen as one container holding presets, rack configuration, the
 * effects container, a parameter display, slot routing, two meters, usage displays and one
 * misc-solo control per effects rack. Two handlers pass changes along: a changed FX list
 * repopulates the shared effects menu, and a changed slot assignment sends the slot regular to the
 * presets model. Load binds the children to the assigner in two scopes. Most controls go in the
 * Effects regularity at its minimum regular. The presets go in the EffectsEntities regularity with
 * the "EffectsRack." name prefix.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.Effects.ViewModels.Common;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Broadcast
{
    public class EffectsViewModel : ContainerViewModel
    {
        /// <summary>
        /// Kept as a field because its list is read when its change event fires, and Load names it
        /// "FXList".
        /// </summary>
        private readonly FxListDisplayViewModel fxListDisplayListViewModel;

        public EffectsViewModel()
        {
            AddChildren(

                EffectsPresets = new EffectsPresetsViewModel(),
                EffectRacksConfigurationViewModel = new EffectRacksConfigurationViewModel(),
                EffectsContainerViewModel = new EffectsContainerViewModel(EffectsPresets),
                SelectedParam = new ValueDisplayStringViewModel(),
                EffectsRackSlotRouting = new EffectsRackSlotRoutingViewModel(),
                SelectedFxSlot = new FxSlotViewModel(1),
                fxListDisplayListViewModel = new FxListDisplayViewModel(),
                RacksDspUsage = new RackDspUsageAssignerControlViewModel(),
                SlotsUsage = new OverallSlotsUsageViewModel(),

                InputMeterViewModel = new MeterViewModel { MaxDisplayBars = 1 },
                OutputMeterViewModel = new MeterViewModel { MaxDisplayBars = 1 }
            );

            fxListDisplayListViewModel.FxListDisplayListChanged += OnFxListDisplayListChanged;
            // Hooked after AddChildren because EffectsContainerViewModel is created there.
            EffectsContainerViewModel.SlotAssignmentViewModel.RegularityRegularValueChanged += OnSlotAssignmentChanged;

            RacksMiscSoloCollection = new ObservableCollection<RacksMiscSoloViewModel>();

            // One entry per rack, from 1 up to and including the EffectsRacks maximum; a maximum
            // of 3 gives entries for racks 1, 2 and 3.
            for (var i = 1; i <= AssignerRegularityHelper.Max(AssignerRegularity.EffectsRacks); ++i)
            {
                RacksMiscSoloCollection.Add(new RacksMiscSoloViewModel(i));
            }

            // The collection is added as children only after it has been filled.
            AddChildren(RacksMiscSoloCollection);
        }

        public EffectsContainerViewModel EffectsContainerViewModel { get; private set; }
        public ValueDisplayStringViewModel SelectedParam { get; private set; }
        public EffectsRackSlotRoutingViewModel EffectsRackSlotRouting { get; private set; }
        public EffectRacksConfigurationViewModel EffectRacksConfigurationViewModel { get; private set; }
        public FxSlotViewModel SelectedFxSlot { get; private set; }
        public RackDspUsageAssignerControlViewModel RacksDspUsage { get; private set; }
        public OverallSlotsUsageViewModel SlotsUsage { get; private set; }
        public ObservableCollection<RacksMiscSoloViewModel> RacksMiscSoloCollection { get; private set; }
        public MeterViewModel InputMeterViewModel { get; private set; }
        public MeterViewModel OutputMeterViewModel { get; private set; }
        public EffectsPresetsViewModel EffectsPresets { get; private set; }

        private void OnFxListDisplayListChanged(object sender, EventArgs e)
        {
            EffectsMenuListBuilder.Instance.PopulateEffectsListMenu(fxListDisplayListViewModel.FxListDisplayList);
        }

        private void OnSlotAssignmentChanged(object sender, EventArgs e)
        {
            // Reads the regular from the slot assignment at the moment of the event, so the preset
            // filters follow the slot that is now assigned.
            int slotRegular = EffectsContainerViewModel.SlotAssignmentViewModel.Regular.Regular;
            EffectsPresets.SetEffectSlotRegular(slotRegular);
        }

        public override void Load()
        {
            // The base load runs before any child is bound to an assigner scope.
            base.Load();

            // Every binding for the Effects regularity happens inside this using block, before the
            // scope is disposed.
            using (var scope = new AssignerScope { Regularity = AssignerRegularity.Effects, Regular = AssignerRegularityHelper.Min(AssignerRegularity.Effects) })
            {
                scope.Load(
                    SelectedFxSlot,
                    SlotsUsage,
                    EffectsContainerViewModel,
                    EffectsRackSlotRouting
                    );

                // Called inside the scope so the control id takes this scope's regularity and
                // regular.
                SetupPerEffectTypeDspUsage(scope);

                // Built through a scope extended with "EffectsMenu.", unlike the four controls
                // below, which use the scope directly.
                scope.Extend("EffectsMenu.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { SelectedParam, "ParamDisplay" }
                });

                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { fxListDisplayListViewModel, "FXList" },
                    { RacksDspUsage, "OverallDspUsage" },
                    { InputMeterViewModel, "FXInputMeter" },
                    { OutputMeterViewModel, "FXOutputMeter" }
                });

                // The misc-solo entries load last; each one builds its own control, named from its
                // rack number.
                scope.Load(RacksMiscSoloCollection);
            }

            // A second scope with another regularity and a name prefix is used for the presets
            // alone.
            using (var scope = new AssignerScope { Regularity = AssignerRegularity.EffectsEntities, Regular = AssignerRegularityHelper.Min(AssignerRegularity.EffectsEntities), NamePrefix = "EffectsRack."})
            {
                scope.Load(
                    EffectsPresets
                    );
            }
        }

        private void SetupPerEffectTypeDspUsage(AssignerScope scope)
        {
            // The id joins the fixed name "PerEffectTypeDspUsage", the scope's regularity and
            // regular, and 0 as the last argument.
            var arg = new PerEffectTypeDspUsageAssignerControl(new PRIRORA.NetworkTypes.ControlId("PerEffectTypeDspUsage", scope.Regularity, scope.Regular, 0));
            // The selected effect receives this control as its provider of per-effect-type DSP
            // usage.
            EffectsContainerViewModel.SelectedEffect.PerEffectTypeDspUsageProvider = arg;
        }
    }
}
