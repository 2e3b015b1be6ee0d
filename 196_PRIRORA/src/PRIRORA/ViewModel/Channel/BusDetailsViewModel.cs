using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    /// <summary>
    /// The controls one bus detail row shows (a VCA or a mute group): its select switch, name,
    /// in/out switch and button label. Subclasses bind them under their own prefix and index.
    /// </summary>
    public class BusDetailsViewModel : ContainerViewModel
    {
        public BusDetailsViewModel()
        {
            AddChildren(
                Select = new LedSwitchAssignerControlViewModel(),
                Name = new LabelDisplayViewModel(),
                InOut = new LedSwitchAssignerControlViewModel(),
                Label = new LabelDisplayViewModel());
        }

        public LedSwitchAssignerControlViewModel Select { get; private set; }

        public LabelDisplayViewModel Name { get; private set; }

        public LedSwitchAssignerControlViewModel InOut { get; private set; }

        public LabelDisplayViewModel Label { get; private set; }
    }
}
