/*
 * Exposes an integer value and its allowed range from an assigner control to bindings. Prepare
 * events carrying integer travel set MinVal and MaxVal, and display events set IntValue.
 * RequestSetValue only sends the request, so IntValue changes when the control answers with a
 * display event.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner {
    public class IntAssignerControlViewModel : AssignerControlViewModel {
        private int intValue;
        private int minVal;
        private int maxVal;

        public IntAssignerControlViewModel() { }
        public int IntValue {
            get { return intValue; }
            // Private so the value comes only from display events; an unchanged value raises
            // neither PropertyChanged nor IntValueChanged.
            private set {
                if (value == intValue) {
                    return;
                }
                intValue = value;
                OnPropertyChanged("IntValue");
                // Raised after the PropertyChanged notification, so by then the new value is
                // already visible to bindings as well.
                OnIntValueChanged();
            }
        }

        public int MinVal {
            get { return minVal; }
            private set {
                if (value == minVal) {
                    return;
                }
                minVal = value;
                OnPropertyChanged("MinVal");
            }
        }

        public int MaxVal {
            get { return maxVal; }
            private set {
                if (value == maxVal) {
                    return;
                }
                maxVal = value;
                OnPropertyChanged("MaxVal");
            }
        }

        public event EventHandler IntValueChanged;
        protected virtual void OnIntValueChanged() {
            // Copying the delegate first keeps a handler removed between the null check and the
            // call from causing a null invocation.
            var eh = IntValueChanged;
            if (eh != null) {
                eh(this, EventArgs.Empty);
            }
        }
        
        public void RequestSetValue(int newIntValue) {
            // With no control attached the request is dropped.
            if (EventAssignerControl == null) {
                return;
            }
            EventAssignerControl.Send(new IntValueEventArgs(newIntValue));
        }

        protected override void HandleDisplay(ValueEventArgs e) {
            var i = e as IntValueEventArgs;
            if (i != null) {
                IntValue = i.IntValue;
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs) {
            var iPrepareEventArgs = prepareEventArgs as IntPrepareEventArgs;
            // Other prepare event types leave the range unchanged.
            if (iPrepareEventArgs != null) {
                MinVal = iPrepareEventArgs.TravelMin;
                MaxVal = iPrepareEventArgs.TravelMax;
            }
        }
    }
}
