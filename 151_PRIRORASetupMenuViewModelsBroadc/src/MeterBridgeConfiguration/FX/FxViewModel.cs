/*
 * Shows which effects rack slot a meter slot points to and keeps its text in step with that slot's
 * name. Setting RackSlot subscribes to the shared MeterTypeGenerator's rename event and loads the
 * current name. Later rename events refresh the text only when they concern this slot.
 * ResetToDefault unsubscribes and clears the text, so the object stops following renames until
 * RackSlot is set again.
 */
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using SetupMenu.ViewModels.Broadcast;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class FxViewModel : ViewModel
    {
        private int _rackSlot;
        private string _displayText;
        private readonly int _rackSlotRegularDefault;
        private readonly MeterTypeGenerator _meterTypeGenerator;

        public int RackSlot
        {
            get
            {
                return _rackSlot;
            }
            set
            {
                _rackSlot = value;
                OnPropertyChanged("RackSlot");
                // Removing before adding keeps exactly one subscription however often RackSlot is
                // set; without the removal each set would stack another handler.
                _meterTypeGenerator.RackSlotNameChanged -= OnRackSlotNameChanged;
                _meterTypeGenerator.RackSlotNameChanged += OnRackSlotNameChanged;
                DisplayText = _meterTypeGenerator.GetNameOfSlotAtRackSlotNumber(_rackSlot);
            }
        }

        public string DisplayText
        {
            get
            {
                return _displayText;
            }
            set
            {
                _displayText = value;
                OnPropertyChanged("DisplayText");
            }
        }

        /// <summary>
        /// Records the lowest valid meter rack slot as the reset value, then goes through the
        /// RackSlot setter so the object subscribes and loads its name at once.
        /// </summary>
        public FxViewModel(int rackSlot)
        {
            _meterTypeGenerator = Singleton<MeterTypeGenerator>.Instance;
            _rackSlotRegularDefault = AssignerRegularityHelper.Min(AssignerRegularity.FixedSupported_MeterRackSlot);
            RackSlot = rackSlot;
        }

        /// <summary>
        /// RackSlot is not set here, so no subscription is made until RackSlot is assigned.
        /// </summary>
        public FxViewModel()
        {
            _meterTypeGenerator = Singleton<MeterTypeGenerator>.Instance;
        }

        public void ResetToDefault()
        {
            // The field is written directly, skipping the setter, so no subscription is made and
            // no RackSlot change is notified.
            _rackSlot = _rackSlotRegularDefault;
            DisplayText = string.Empty; 
            _meterTypeGenerator.RackSlotNameChanged -= OnRackSlotNameChanged;
        }

        private void OnRackSlotNameChanged(object sender, int rackSlot)
        {
            // Rename events for other slots are ignored.
            if (RackSlot != rackSlot)
            {
                return;
            }

            string fxName = _meterTypeGenerator.GetNameOfSlotAtRackSlotNumber(RackSlot);
            // A null or empty name shows "Invalid". The RackSlot setter, by contrast, shows the
            // name exactly as returned.
            if (string.IsNullOrEmpty(fxName))
            {
                DisplayText = "Invalid";
                return;
            }

            DisplayText = fxName;
        }
    }
}
