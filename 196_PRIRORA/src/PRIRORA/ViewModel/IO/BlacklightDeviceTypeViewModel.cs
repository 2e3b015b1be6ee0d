/*
 * Holds a Blacklight device type that the assigner framework pushes in. HandleDisplay casts the
 * incoming integer to BlacklightDeviceType and stores it through the private Value setter. That
 * setter skips unchanged values; otherwise it raises ValueChanged and then the Value
 * property-change notification.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO
{
    public class BlacklightDeviceTypeViewModel : AssignerControlViewModel
    {
        private BlacklightDeviceType m_value;

        public BlacklightDeviceTypeViewModel()
        {
        }

        public BlacklightDeviceType Value
        {
            get { return m_value; }
            private set
            {
                if (m_value == value)
                    return;
                m_value = value;
                OnValueChanged();
                OnPropertyChanged("Value");
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var intArgs = e as IntValueEventArgs;

            if (intArgs == null)
            {
                // Only integer args are accepted, and any other args type is rejected here.
                throw new ArgumentException("Unsupported event args type", "e");
            }

            // The cast does not check the range, so an integer with no named member is still
            // stored.
            Value = (BlacklightDeviceType)intArgs.IntValue;
        }

        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged()
        {
            EventHandler handler = ValueChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
