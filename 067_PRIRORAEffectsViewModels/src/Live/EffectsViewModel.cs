/*
 * Builds the Effects page view model as a container whose child view models are all created in the
 * constructor and registered through AddChildren, plus one misc-solo view model per ganging index.
 * When the slot assignment's regular value changes, the new slot number is passed to the presets
 * view model. Load runs the base load first and then binds children to assigner controls in three
 * scopes. A rack scope holds the page-open LED. A slot scope holds the FX list, the DSP usage
 * provider, effect content, auto-routing and the solo collection. A rack scope named with the
 * "EffectsRack." prefix holds the presets.
 */
namespace PRIRORA.Effects.ViewModels.Live
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Common;
    using Broadcast;
    using UIFramework;
    using UIFramework.Assigner;
    using NetworkTypes;
    using Routing.Remote.Querying;
    using Routing.ViewModels;
    using ViewModel.Routing;

    /// <summary>
    /// Manages the view model that is the backing store for the Effects page.
    /// </summary>
    public class EffectsViewModel : ContainerViewModel
    {
        /// <summary>
        /// Slot modification regularity
        /// </summary>
        public const AssignerRegularity Regularity = AssignerRegularity.Slot;

        private readonly EffectRacksConfigurationViewModel _effectRacksConfigurationViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="EffectsViewModel"/> class.
        /// </summary>
        public EffectsViewModel(string prefix)
        {
            // C# evaluates these arguments left to right, so _effectsPresetsViewModel is assigned
            // before the EffectContentViewModel argument reads EffectsPresets; moving the presets
            // line below it would pass null.
            AddChildren(
                _effectRacksConfigurationViewModel = new EffectRacksConfigurationViewModel(),
                _effectsPresetsViewModel = new EffectsPresetsViewModel(),
                _effectContentViewModel = new EffectContentViewModel(prefix, EffectsPresets),
                _effectsAutoRouting = new EffectsAutoRouting(),
                _fxListDisplayViewModel = new FxListDisplayViewModel(),
                _isEffectsPageOpen = new LedAssignerControlViewModel(),
                _genericListViewModel = new SingleSubjectRoutingViewModel(new ServiceClientContextProvider(GetType().ToString()))
            );

            //Slot.Effects preset changes when normal slot changes
            EffectContentViewModel.SlotAssignmentViewModel.RegularityRegularValueChanged += SlotOnSelectedSlotChanged;

            // The solo collection is built after AddChildren, so it joins the children in a
            // separate call once it is filled.
            _racksMiscSoloCollection = new ObservableCollection<RacksMiscSoloViewModel>();
            // The indices are 1-based and inclusive of the ganging maximum: if Max returned 4,
            // view models 1, 2, 3 and 4 are created, and 0 is never used.
            for (var i = 1; i <= AssignerRegularityHelper.Max(AssignerRegularity.Ganging); i++)
            {
                RacksMiscSoloCollection.Add(new RacksMiscSoloViewModel(i));
            }
            AddChildren(RacksMiscSoloCollection);
        }

        /// <summary>
        /// Gets the EffectRacks Configuration(with Slot Type) FromProject
        /// </summary>
        public EffectRacksConfigurationViewModel EffectRacksConfiguration
        {
            get { return _effectRacksConfigurationViewModel; }
        }

        /// <summary>
        /// This is filled once in the constructor and then loaded into the slot scope by
        /// LoadHelper.
        /// </summary>
        private readonly ObservableCollection<RacksMiscSoloViewModel> _racksMiscSoloCollection;
        public ObservableCollection<RacksMiscSoloViewModel> RacksMiscSoloCollection
        {
            get { return _racksMiscSoloCollection; }
        }

        private readonly EffectContentViewModel _effectContentViewModel;
        public EffectContentViewModel EffectContentViewModel
        {
            get { return _effectContentViewModel; }
        }

        private readonly EffectsPresetsViewModel _effectsPresetsViewModel;
        public EffectsPresetsViewModel EffectsPresets
        {
            get { return _effectsPresetsViewModel; }
        }

        /// <summary>
        /// This is bound in the rack scope in LoadHelper, not in the slot scope like most of the
        /// other controls.
        /// </summary>
        private readonly LedAssignerControlViewModel _isEffectsPageOpen;
        public LedAssignerControlViewModel IsEffectsPageOpen
        {
            get { return _isEffectsPageOpen; }
        }

        private readonly EffectsAutoRouting _effectsAutoRouting;
        public EffectsAutoRouting EffectsAutoRouting
        {
            get { return _effectsAutoRouting; }
        }

        private readonly FxListDisplayViewModel _fxListDisplayViewModel;
        public FxListDisplayViewModel FxList
        {
            get { return _fxListDisplayViewModel; }
        }

        /// <summary>
        /// This is exposed as Routing, and its service client context is keyed by this type's full
        /// name from GetType().ToString().
        /// </summary>
        private readonly SingleSubjectRoutingViewModel _genericListViewModel;
        public SingleSubjectRoutingViewModel Routing
        {
            get { return _genericListViewModel; }
        }

        /// <summary>
        /// Reads Regular.Regular from the slot assignment and forwards it to the presets, so the
        /// preset view follows the selected slot.
        /// </summary>
        private void SlotOnSelectedSlotChanged(object sender, EventArgs e)
        {
            var currentSlotNumber = EffectContentViewModel.SlotAssignmentViewModel.Regular.Regular;
            EffectsPresets.SetEffectSlotRegular(currentSlotNumber);
        }

        /// <summary>
        /// The base load completes before any assigner controls are built.
        /// </summary>
        public override void Load()
        {
            base.Load();
            LoadHelper();
        }

        /// <summary>
        /// Load Helper Class
        /// </summary>
        private void LoadHelper()
        {
            // The page-open LED is bound once at the lowest rack regular, not once per slot.
            var effectSlotConfigScope = new AssignerScope()
            {
                Regularity = AssignerRegularity.Rack,
                Regular = AssignerRegularityHelper.Min(AssignerRegularity.Rack)
            };

            // Each dictionary entry maps a control view model to the name it is built under in
            // this scope.
            effectSlotConfigScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { IsEffectsPageOpen, "IsEffectsPageOpen" }
            });

            // Load and build load most of the widgets/controls in EffectsViewModel class
            var effectSlotScope = new AssignerScope()
            {
                Regularity = AssignerRegularity.Slot,
                Regular = AssignerRegularityHelper.Min(AssignerRegularity.Slot),
            };

            // The using block disposes the scope after everything in the slot group has been
            // loaded into it.
            using (var scope = effectSlotScope)
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { FxList, "FXList" }
                });

                // The DSP usage control is given this scope's regularity and regular, so its id
                // matches the other slot-scoped controls.
                LoadPerEffectTypeDspUsageIntoScope(scope);
                EffectContentViewModel.LoadInScope(scope);
                EffectsAutoRouting.LoadInScope(scope);
                scope.Load(RacksMiscSoloCollection);
            }

            // Load Effects presets separate because it has different regularity that needs to be included in address
            var effectSlotScope2 = new AssignerScope()
            {
                Regularity = AssignerRegularity.Rack,
                Regular = AssignerRegularityHelper.Min(AssignerRegularity.Rack),
                NamePrefix = "EffectsRack.",

            };

            using (var scope = effectSlotScope2)
            {
                // Presets go through the array overload of Load that takes ILoadsInAssignerScope
                // items.
                scope.Load(new ILoadsInAssignerScope[] { EffectsPresets });
            }
        }

        /// <summary>
        /// Builds a ControlId from the scope's regularity and regular with a trailing 0, then hands
        /// the new control to the selected effect as its DSP usage provider.
        /// </summary>
        private void LoadPerEffectTypeDspUsageIntoScope(AssignerScope scope)
        {
            var perEffectTypeDspUsageAssignerControl = new PerEffectTypeDspUsageAssignerControl(
                new ControlId("PerEffectTypeDspUsage", scope.Regularity, scope.Regular, 0));

            // Only the effect that is selected when this runs gets the provider, and the
            // assignment is repeated on each Load.
            EffectContentViewModel.Effects.SelectedEffect.PerEffectTypeDspUsageProvider =
                perEffectTypeDspUsageAssignerControl;
        }
    }
}
