using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>One analogue output of the SB 16.12: its name and label (the box has no reset-label function).</summary>
    [ScopeNamePrefix("AnalogueOutput.")]
    public class AnalogueOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        public AnalogueOutputChannelViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(),
                        Label = new ValueDisplayStringViewModel(),
                        ResetLabel = new LedSwitchAssignerControlViewModel());
        }

        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "PRIRORA.SB_16_12.AnalogueOutputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "PRIRORA.SB_16_12.AnalogueOutputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", null)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }
    }
}
