using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>One AES input of the SB 16.12: its name and label (the box has no reset-label function).</summary>
    [ScopeNamePrefix("DigitalInput.")]
    public class DigitalInputChannelViewModel : ContainerViewModel, IInputChannelVm
    {
        public DigitalInputChannelViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(),
                        Label = new ValueDisplayStringViewModel(),
                        ResetLabel = new LedSwitchAssignerControlViewModel());
        }

        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "PRIRORA.SB_16_12.DigitalInputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "PRIRORA.SB_16_12.DigitalInputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", null)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }
    }
}
