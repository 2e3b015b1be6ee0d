/*
 * Holds a bool setting and notifies through INotifyPropertyChanged when its value changes.
 */
using System.ComponentModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public class DanteDevicesHideValueSetting : INotifyPropertyChanged
    {
        #region Constructors

        public DanteDevicesHideValueSetting(bool value)
        {
            // The field defaults to false, so constructing with false raises nothing, and
            // constructing with true raises before anyone can subscribe.
            Value = value;
        }

        #endregion Constructors

        #region Events

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Implementation of INotifyPropertyChanged

        #endregion Events

        #region Properties

        private bool _value;
        public bool Value
        {
            get { return _value; }
            set
            {
                if (value == _value) return;
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Public, so callers can raise a notification for any property name; nothing happens
        /// without subscribers.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Methods
    }
}
