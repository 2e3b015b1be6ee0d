using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Reverb
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the LeVerb reverb: input, pre-delay, room, reflections, low and high cut, output and mix. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class LeVerbViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public LeVerbViewModel()
        {
            AddChildren(new ViewModel[]
            {
                Input = new SelectableRealAssignerControlData(),
                Pre = new SelectableRealAssignerControlData(),
                Room = new SelectableRealAssignerControlData(),
                Reflect = new SelectableRealAssignerControlData(),
                LoCut = new SelectableRealAssignerControlData(),
                HiCut = new SelectableRealAssignerControlData(),
                Output = new SelectableRealAssignerControlData(),
                Mix = new SelectableRealAssignerControlData(),
            });
        }

        public EffectsRackType EffectType { get { return EffectsRackType.Reverb; } }

        public SelectableRealAssignerControlData Input { get; private set; }
        public SelectableRealAssignerControlData Pre { get; private set; }
        public SelectableRealAssignerControlData Room { get; private set; }
        public SelectableRealAssignerControlData Reflect { get; private set; }
        public SelectableRealAssignerControlData LoCut { get; private set; }
        public SelectableRealAssignerControlData HiCut { get; private set; }
        public SelectableRealAssignerControlData Output { get; private set; }
        public SelectableRealAssignerControlData Mix { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Input, "Input" },
                { Pre, "Pre" },
                { Room, "Room" },
                { Reflect, "Reflect" },
                { LoCut, "LoCut" },
                { HiCut, "HiCut" },
                { Output, "Output" },
                { Mix, "Mix" },
            });
        }
    }
}
