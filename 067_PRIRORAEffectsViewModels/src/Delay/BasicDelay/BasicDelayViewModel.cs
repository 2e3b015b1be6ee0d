/*
 * Wraps a single DelayViewModel as a container child and records the effects rack type it was
 * built for. When loaded into an assigner scope, it passes that scope to LoadAllScopedChildren.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Effects.Delay;

namespace PRIRORA.Effects.ViewModels.Delay.BasicDelay
{
    public class BasicDelayViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Constructor

        public BasicDelayViewModel(EffectsRackType effectType)
        {
            // The rack type is set through the property, so PropertyChanged is raised only if it
            // differs from the field's default.
            EffectType = effectType;

            // Delay is assigned and registered as a child in one expression, so it is non-null and
            // already a child before LoadInScope runs.
            AddChildren(Delay = new DelayViewModel());
        }

        #endregion

        #region Fields (Private)

        private EffectsRackType _effectType;

        #endregion
        
        public DelayViewModel Delay { get; private set; }

        #region Properties (Public)

        public EffectsRackType EffectType
        {
            get { return _effectType; }
            set
            {
                if (_effectType != value)
                {
                    _effectType = value;
                    OnPropertyChanged("EffectType");
                }
            }
        }

        #endregion

        #region Methods (Public)

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
        }

        #endregion
    }
}
