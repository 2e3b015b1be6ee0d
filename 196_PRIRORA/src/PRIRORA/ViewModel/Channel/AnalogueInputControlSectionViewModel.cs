using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    /// <summary>
    /// The analogue input control section of a talkback input's details. It is given the signal
    /// clip flags its gain controls report against (null when the input has none).
    /// </summary>
    public class AnalogueInputControlSectionViewModel : ContainerViewModel
    {
        public AnalogueInputControlSectionViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            SignalClipFlags = signalClipFlags;
        }

        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }
    }
}
