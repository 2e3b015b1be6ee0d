/*
 * View model for one output channel. It holds a name control and a label control as children, plus
 * the channel number that serves as its scope index.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [ScopeNamePrefix("Output.")]
    public class AxientAudioOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        public AxientAudioOutputChannelViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(), Label = new ValueDisplayStringViewModel());
        }

        /// <summary>
        /// Set by the channel container right after construction, counting from 1.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "RenveliaWirelessStagebox.AudioOutput.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "RenveliaWirelessStagebox.AudioOutput.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        /// <summary>
        /// There is no reset-label control, so the interface member returns null.
        /// </summary>
        public LedSwitchAssignerControlViewModel ResetLabel => null;
    }
}
