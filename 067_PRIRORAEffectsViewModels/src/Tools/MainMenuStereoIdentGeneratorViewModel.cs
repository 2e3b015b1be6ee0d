using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    /// <summary>
    /// The stereo ident generator as the effects screen shows it: the generator's controls and its align level (as
    /// the main menu's BLITS generator, MainMenuBlitsGeneratorViewModel, has it; 065's stereo ident control group).
    /// </summary>
    public class MainMenuStereoIdentGeneratorViewModel : StereoIdentGeneratorViewModel
    {
        public MainMenuStereoIdentGeneratorViewModel()
        {
            AddChildren(AlignLevel = new DisplayStringAndRealValueViewModel());
        }

        public EffectsRackType EffectType { get { return EffectsRackType.StereoIdentGenerator; } }

        public DisplayStringAndRealValueViewModel AlignLevel { get; private set; }

        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);
            AlignLevel.LoadInScope(assignerScope, "AlignLevel.Value", "AlignLevel.String");
        }
    }
}
