/*
 * Holds a list of integers from an assigner control for display, clearing it whenever a prepare
 * event marks the output invalid. Display events replace the list only while the last prepare
 * event was not invalid. Every accepted replacement notifies the list, Any and
 * IntListDisplayListChanged.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner {
    public class IntListViewModel : AssignerControlViewModel {
        private List<int> intList;
        /// <summary>
        /// HandleDisplay reads validity from this, so a prepare event has to arrive before the
        /// first display event.
        /// </summary>
        private PrepareEventArgs lastPrepareEventArgs;

        public IntListViewModel() {
            intList = null;
        }

        public List<int> IntListDisplayList {
            get { return intList; }
            private set {
                // Only an empty list replacing another empty list is suppressed; null to empty, or
                // any non-empty list, still notifies even if the contents match.
                if (intList != null && value != null && intList.Count == 0 && value.Count == 0) {
                    return; // avoid notification spam
                }
                intList = value;
                OnPropertyChanged("IntListDisplayList");
                OnPropertyChanged("Any");
                if (IntListDisplayListChanged != null) {
                    IntListDisplayListChanged(this, new IntListValueEventArgs(value));
                }
            }
        }

        public event EventHandler<IntListValueEventArgs> IntListDisplayListChanged;

        public void RequestSetValue(List<int> values) {
            // A null list is not sent.
            if (values != null) {
                EventAssignerControl.Send(new IntListValueEventArgs(values));
            }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs) {
            lastPrepareEventArgs = prepareEventArgs;

            if (prepareEventArgs.OutputValid == OutputValidity.Invalid) {
                IntListDisplayList = new List<int>();
            }
        }

        protected override void HandleDisplay(ValueEventArgs args) {
            var specificArgs = args as IntListValueEventArgs;
            if (specificArgs != null && lastPrepareEventArgs.OutputValid != OutputValidity.Invalid) {
                IntListDisplayList = specificArgs.IntListValue;
            }
        }

        public bool Any {
            get {
                // False before any list arrives, while the list is null, and when it is empty.
                return intList != null && intList.Count > 0;
            }
        }
    }
}
