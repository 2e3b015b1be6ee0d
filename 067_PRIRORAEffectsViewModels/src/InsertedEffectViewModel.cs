/*
 * Groups the three view models that describe the effect inserted in a slot: its settings display,
 * its on/off LED and its DSP-deallocated LED. The constructor creates them once, and LoadInScope
 * binds them to the "SelectedFX", "FxOnOff" and "DSPDeallocated" controls of whatever scope it is
 * given.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels
{
    public class InsertedEffectViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private FxDisplayViewModel _fxEffectSetings;
        private LedAssignerControlViewModel _fxOnStatusViewModel;
        private LedAssignerControlViewModel _fxDspDellocatedEffectLedAssignerViewModel;

        /// <summary>
        /// The children are built and added here, so the properties are non-null before LoadInScope
        /// runs, and their private setters mean they are never replaced from outside.
        /// </summary>
        public InsertedEffectViewModel()
        {
            base.AddChildren(this.EffectSettings = new FxDisplayViewModel(), 
                OnStatus = new LedAssignerControlViewModel(),
                DspDeallocatedStatus = new LedAssignerControlViewModel());
        }

        public FxDisplayViewModel EffectSettings
        {
            get
            {
                return this._fxEffectSetings;
            }
            private set
            {
                this._fxEffectSetings = value;
            }
        }

        public LedAssignerControlViewModel OnStatus
        {
            get
            {
                return this._fxOnStatusViewModel;
            }
            private set
            {
                this._fxOnStatusViewModel = value;
            }
        }

        public LedAssignerControlViewModel DspDeallocatedStatus
        {
            get
            {
                return this._fxDspDellocatedEffectLedAssignerViewModel;
            }
            private set
            {
                this._fxDspDellocatedEffectLedAssignerViewModel = value;
            }
        }

        /// <summary>
        /// Uses the given scope as it is, without making a child scope; FxSlotViewModel passes one
        /// extended with "FXImage.", so these names are bound within that extended scope.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                {
                    {
                        EffectSettings,
                        "SelectedFX"
                    },
                    {
                        OnStatus,
                        "FxOnOff"
                    },
                      {
                        DspDeallocatedStatus,
                        "DSPDeallocated"
                    }
                });
        }
    }
}
