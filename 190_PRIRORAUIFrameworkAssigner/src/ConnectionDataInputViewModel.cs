/*
 * Forwards remote-machine command values to the assigner control and keeps the last one sent as a
 * bindable property.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class ConnectionDataInputViewModel : AssignerControlViewModel
    {
        private RemoteMachineCommandValueEventArgs _inputValue;

        public ConnectionDataInputViewModel()
        {
        }

        public RemoteMachineCommandValueEventArgs InputValue
        {
            get
            {
                return _inputValue;
            }
            set
            {
                // This is the static object.Equals, so null on either side is handled and an equal
                // value raises no notification.
                if (Equals(value, _inputValue)) return;
                _inputValue = value;
                OnPropertyChanged("InputValue");
            }
        }

        public void SendConnectionData(RemoteMachineCommandValueEventArgs e)
        {
            // With no assigner control, nothing is stored or sent and InputValue keeps its
            // previous value.
            if (EventAssignerControl != null)
            {
                InputValue = e;
                EventAssignerControl.Send(InputValue);
            }
        }
    }
}
