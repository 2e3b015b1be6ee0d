/*
 * Keeps the view model of the selected effect: its display data, an in-state switch and the DSP
 * usage of its rack type. When the displayed rack type changes, or the injected usage provider
 * reports new per-type figures, UpdateTypeDspUsage looks up usage for the current rack type and
 * pushes it into TypeDspUsage. A rack-type change is also forwarded to listeners through
 * EffectInstanceRackTypeChanged. The provider is supplied afterwards through a set-once property,
 * and LoadInScope binds the display and switch to fixed assigner names.
 */
namespace PRIRORA.Effects.ViewModels
{
    using System;
    using System.Collections.Generic;

    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;

    public sealed class SelectedEffectViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public SelectedEffectViewModel()
        {
            this.AddChildren(

            this.TypeDspUsage =
                new EffectTypeDspUsageViewModel(),

            this.InstanceData =
                new FxDisplayViewModel(),

            this.InState =
                new LedSwitchAssignerControlViewModel()

            );

            // This subscription makes every rack-type change refresh the usage figures and notify
            // outside listeners.
            this.InstanceData.RackTypeChanged += this.OnRackTypeChanged;
        }

        #region --- Public Interface ---

        public EffectTypeDspUsageViewModel TypeDspUsage
        {
            get { return this.typeDspUsage; }
            private set { this.typeDspUsage = value; }
        }
        public FxDisplayViewModel InstanceData
        {
            get { return this.instanceData; }
            private set { this.instanceData = value; }
        }
        public LedSwitchAssignerControlViewModel InState
        {
            get { return this.inState; }
            private set { this.inState = value; }
        }
        public IProvidesDspUsageByEffectType PerEffectTypeDspUsageProvider
        {
            get { return this.perEffectTypeDspUsageProvider; }
            set
            {
                // The guard only rejects a second assignment when the stored provider is non-null,
                // so an earlier null assignment can still be replaced.
                if (this.perEffectTypeDspUsageProvider != null)
					throw new InvalidOperationException("PerEffectTypeDspUsageProvider may only be set once");
                this.perEffectTypeDspUsageProvider = value;
                // Subscribing here is what keeps TypeDspUsage current when the provider's per-type
                // data changes.
                this.perEffectTypeDspUsageProvider.UsageByEffectTypeChanged += this.OnUsageByEffectTypeChanged;
            }
        }
        #endregion

        #region --- Backing Store ---


        private IProvidesDspUsageByEffectType perEffectTypeDspUsageProvider;
        private EffectTypeDspUsageViewModel typeDspUsage;
        private FxDisplayViewModel instanceData;
        private LedSwitchAssignerControlViewModel inState;
        #endregion

        #region --- Usage Handling ---
        private void OnUsageByEffectTypeChanged(
            object sender, System.EventArgs e
            )
        {
            this.UpdateTypeDspUsage();
        }
        /// <summary>
        /// Usage is refreshed before the event is raised, so handlers of
        /// EffectInstanceRackTypeChanged already see the usage for the new rack type.
        /// </summary>
        private void OnRackTypeChanged(RackEffect rackEffect)
        {
            this.UpdateTypeDspUsage();
            this.RaiseEffectInstanceRackTypeChanged();
        }

        /// <summary>
        /// If there is no provider yet, or it has no UsageByEffectType, the default
        /// TypeDspUsageData is used instead of skipping the update. This clears any figures left
        /// over from an earlier rack type.
        /// </summary>
        private void UpdateTypeDspUsage()
        {
            EffectsRackTypeDspUsageValueEventArgs.TypeDspUsageData usageData;
            {
                usageData =
                    default(EffectsRackTypeDspUsageValueEventArgs.TypeDspUsageData);

                var provider = this.PerEffectTypeDspUsageProvider;

                if (provider != null)
                {
                    var usage = provider.UsageByEffectType;

                    // The lookup key is the rack type currently shown by InstanceData.
                    if (usage != null)
                        usageData =
                            usage.GetData(this.InstanceData
                                                       .RackEffectType.RackType);
                }
            }

            this.TypeDspUsage.UpdateFromUsageData(usageData);
        }

        /// <summary>
        /// Names are used without a prefix, and TypeDspUsage is not bound here; it changes only
        /// through UpdateTypeDspUsage.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
                { this.InstanceData, "FxDsp.SelectedFX" },
                { this.InState, "SelectedEffect.InState" }
            });
        }
        #endregion


        #region EffectInstanceRackTypeChanged event

        /// <summary>
        /// Raised after each rack-type change of InstanceData, with EventArgs.Empty.
        /// </summary>
        public event EventHandler EffectInstanceRackTypeChanged;

        private void
        RaiseEffectInstanceRackTypeChanged()
        {

            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a subscriber detaches between them.
            var handler = this.EffectInstanceRackTypeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
