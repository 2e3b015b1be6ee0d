/*
 * Presents a string list assigner control as a single LED that is lit whenever the wrapped list
 * holds at least one entry. It owns an inner StringListAssignerControlViewModel and forwards
 * building and destroying of the control to it. It turns the inner list and validity events into
 * its own BoolLedState and OutputValid notifications.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class StringListAsLedAssignerControlViewModel :
        ViewModel, IHasBoolLedStateAndMainColour, IBuildsAssignerControl
    {
        private readonly StringListAssignerControlViewModel _stringList;

        public StringListAsLedAssignerControlViewModel(LedColourType mainColour)
        {
            this.MainColour = mainColour;
            this._stringList = new StringListAssignerControlViewModel();
            this._stringList.StringListDisplayListChanged += OnStringListDisplayListChanged;
            this._stringList.OutputValidityChanged += OnOutputValidityChanged;
        }

        public bool BoolLedState
        {
            get { return _stringList != null && _stringList.Any; }
            // Assignments are discarded; the state comes only from the inner list.
            set { }
        }

        public event EventHandler BoolLedStateChanged;

        protected virtual void OnBoolLedStateChanged()
        {
            BoolLedStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public LedColourType MainColour { get; }
        /// <summary>
        /// Falls back to Invalid when the inner list is absent.
        /// </summary>
        public OutputValidity OutputValid => _stringList?.OutputValid ?? OutputValidity.Invalid;

        private void OnOutputValidityChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("OutputValid");
        }

        private void OnStringListDisplayListChanged(object sender, StringListValueEventArgs e)
        {

            // Any list change may flip the LED, so both the binding and BoolLedStateChanged
            // subscribers are told to re-read it.
            OnPropertyChanged("BoolLedState");

            OnBoolLedStateChanged();
        }

        public bool BuildAssignerControl(AssignerScope assignerScope, string controlName)
        {
            return _stringList.BuildAssignerControl(assignerScope, controlName);
        }

        public bool DestroyAssignerControl()
        {
            return _stringList != null && _stringList.DestroyAssignerControl();
        }
    }
}
