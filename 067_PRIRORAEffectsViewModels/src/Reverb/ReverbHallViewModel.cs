using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Reverb
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for a hall reverb (its five rooms are rack types of their own): the reverb page, the early reflection type switches and the early reflection page. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class ReverbHallViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public ReverbHallViewModel(EffectsRackType effectType)
        {
            EffectType = effectType;
            AddChildren(new ViewModel[]
            {
                ShowErPage = new LedSwitchAssignerControlViewModel(),
                Mix = new SelectableRealAssignerControlData(),
                ErVerbMix = new SelectableRealAssignerControlData(),
                PreDelay = new SelectableRealAssignerControlData(),
                VerbSize = new SelectableRealAssignerControlData(),
                VerbDecay = new SelectableRealAssignerControlData(),
                VerbDampingLow = new SelectableRealAssignerControlData(),
                VerbDampingHigh = new SelectableRealAssignerControlData(),
                ErTypeRecordingRoom = new LedSwitchAssignerControlViewModel(),
                ErTypeStadium = new LedSwitchAssignerControlViewModel(),
                ErTypeCathedral = new LedSwitchAssignerControlViewModel(),
                ErTypeTight = new LedSwitchAssignerControlViewModel(),
                ErTypeAmbient = new LedSwitchAssignerControlViewModel(),
                ErSize = new SelectableRealAssignerControlData(),
                ErDensity = new SelectableRealAssignerControlData(),
                ErLength = new SelectableRealAssignerControlData(),
                ErCurve = new SelectableRealAssignerControlData(),
                ErDampingLow = new SelectableRealAssignerControlData(),
                ErDampingHigh = new SelectableRealAssignerControlData(),
            });
        }

        public EffectsRackType EffectType { get; private set; }

        public LedSwitchAssignerControlViewModel ShowErPage { get; private set; }
        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData ErVerbMix { get; private set; }
        public SelectableRealAssignerControlData PreDelay { get; private set; }
        public SelectableRealAssignerControlData VerbSize { get; private set; }
        public SelectableRealAssignerControlData VerbDecay { get; private set; }
        public SelectableRealAssignerControlData VerbDampingLow { get; private set; }
        public SelectableRealAssignerControlData VerbDampingHigh { get; private set; }
        public LedSwitchAssignerControlViewModel ErTypeRecordingRoom { get; private set; }
        public LedSwitchAssignerControlViewModel ErTypeStadium { get; private set; }
        public LedSwitchAssignerControlViewModel ErTypeCathedral { get; private set; }
        public LedSwitchAssignerControlViewModel ErTypeTight { get; private set; }
        public LedSwitchAssignerControlViewModel ErTypeAmbient { get; private set; }
        public SelectableRealAssignerControlData ErSize { get; private set; }
        public SelectableRealAssignerControlData ErDensity { get; private set; }
        public SelectableRealAssignerControlData ErLength { get; private set; }
        public SelectableRealAssignerControlData ErCurve { get; private set; }
        public SelectableRealAssignerControlData ErDampingLow { get; private set; }
        public SelectableRealAssignerControlData ErDampingHigh { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { ShowErPage, "ShowErPage" },
                { Mix, "Mix" },
                { ErVerbMix, "ErVerbMix" },
                { PreDelay, "PreDelay" },
                { VerbSize, "VerbSize" },
                { VerbDecay, "VerbDecay" },
                { VerbDampingLow, "VerbDampingLow" },
                { VerbDampingHigh, "VerbDampingHigh" },
                { ErTypeRecordingRoom, "ErTypeRecordingRoom" },
                { ErTypeStadium, "ErTypeStadium" },
                { ErTypeCathedral, "ErTypeCathedral" },
                { ErTypeTight, "ErTypeTight" },
                { ErTypeAmbient, "ErTypeAmbient" },
                { ErSize, "ErSize" },
                { ErDensity, "ErDensity" },
                { ErLength, "ErLength" },
                { ErCurve, "ErCurve" },
                { ErDampingLow, "ErDampingLow" },
                { ErDampingHigh, "ErDampingHigh" },
            });
        }
    }
}
