/*
 * Holds the misc FX solo bus control for one effects rack, identified by the rack number passed to
 * the constructor. When it is loaded in an assigner scope, it builds that control under a name
 * that ends with the rack number.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Broadcast
{
    public class RacksMiscSoloViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public RacksMiscSoloViewModel(int rackNumber)
        {
            RackNumber = rackNumber;
            Bus = new GenericEnumValueNameAssignerControlViewModel();
        }

        public int RackNumber
        {
            get => _rackNumber;
            private set
            {
                _rackNumber = value;
                OnPropertyChanged(nameof(RackNumber));
            }
        }

        public GenericEnumValueNameAssignerControlViewModel Bus { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The control name is "MiscFXSolo" followed by the number; rack 2 gives "MiscFXSolo2".
            assignerScope.BuildAssignerControl(Bus, "MiscFXSolo" + RackNumber.ToString());
        }

        private int _rackNumber;
    }
}
