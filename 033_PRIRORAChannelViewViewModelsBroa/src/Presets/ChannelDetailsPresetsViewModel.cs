/*
 * Combines path presets and effects presets for the channel details view. The constructor creates
 * both and registers them as children. Load opens one static assigner scope and lets each child
 * bind itself in it. Path presets use the base scope, and effects presets use a "DetailsWindow."
 * extension of it.
 */
using PRIRORA.Effects.ViewModels.Common;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Presets;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.Presets
{
    public class ChannelDetailsPresetsViewModel : ContainerViewModel
    {
        //------------------------------------------------------------
        //	Construction/Destruction

        public ChannelDetailsPresetsViewModel()
        {
            AddChildren(
                    PathPresets = new PathPresetsViewModel(),
                    EffectsPresets = new EffectsPresetsViewModel()
                );
        }


        //------------------------------------------------------------
        //	Properties

        public PathPresetsViewModel PathPresets { get; private set; }
        public EffectsPresetsViewModel EffectsPresets { get; private set; }


        //------------------------------------------------------------
        //	Methods

        public override void Load()
        {
            // The using block disposes the scope once both children have loaded. Any extended
            // scope taken from it is used only inside the block.
            using (AssignerScope assignerScope = new AssignerScope { Regularity = AssignerRegularity.Static })
            {
                PathPresets.LoadInScope(assignerScope);
                // Only effects presets are bound under "DetailsWindow."; path presets use the
                // scope without that extension.
                EffectsPresets.LoadInScope(assignerScope.Extend("DetailsWindow."));
            }
        }
    }
}
