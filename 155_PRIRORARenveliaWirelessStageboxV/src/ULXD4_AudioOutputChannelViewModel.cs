/*
 * Defines the view model for one output channel, which carries only a name display and a label
 * display, both created and registered as children in the constructor.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [ScopeNamePrefix("Output.")]
    public class ULXD4_AudioOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        public ULXD4_AudioOutputChannelViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel());
        }

        /// <summary>
        /// Set by the parent's object initializer, numbered from 1.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "RenveliaWirelessStagebox.AudioOutput.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "RenveliaWirelessStagebox.AudioOutput.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        /// <summary>
        /// Always null; output labels offer no reset control.
        /// </summary>
        public LedSwitchAssignerControlViewModel ResetLabel
        {
            get { return null; }
        }
    }
}
