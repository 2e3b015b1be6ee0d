/*
 * Holds the summer page: a single Solo LED switch plus the banner and diagram image names and an
 * optional source view, all fixed at construction. LoadInScope binds only the Solo switch, under
 * the key "Solo".
 */
using PRIRORA.Effects.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    /// <summary>
    /// Summer View.
    /// </summary>
    public class SummerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public SummerViewModel(string bannerImageName = "", string diagramImageName = "", EffectsViewSourceViewModel sourceView = null)
        {
            // The three readonly fields can be set only here; the page exposes them through
            // getters with no way to change them afterwards.
            this.sourceView = sourceView;
            this.bannerImageName = bannerImageName;
            this.diagramImageName = diagramImageName;

            AddChildren(
                Solo = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// A call with no arguments picks this overload over the one with all-optional parameters,
        /// and it forwards the same empty names and null source view that the defaults would give.
        /// </summary>
        public SummerViewModel() : this("", "", null)
        { }

        /// <summary>
        /// The properties required by the input output connector to know what pin type must be used etc
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.LOUDNESS_MONITOR;

        private readonly string bannerImageName;
        public string BannerImageName => bannerImageName;

        private readonly string diagramImageName;
        public string DiagramImageName => diagramImageName;

        private LedSwitchAssignerControlViewModel solo;
        public LedSwitchAssignerControlViewModel Solo { get => solo; private set => solo = value; }

        private readonly EffectsViewSourceViewModel sourceView;
        public EffectsViewSourceViewModel SourceView => sourceView;

        public void LoadInScope(AssignerScope assignerScope)
        {
            // There is a single control, so the one-item form of BuildAssignerControl is used
            // instead of a dictionary.
            assignerScope.BuildAssignerControl(Solo, "Solo");
        }
    }
}
