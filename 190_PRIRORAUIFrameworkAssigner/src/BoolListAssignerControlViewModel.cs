/*
 * Keeps a list of bools shown by a control, filled from bool-list, int-list or single-bool display
 * events. The setter skips updates that change nothing, and on a real change notifies the list,
 * Any and Count, then raises its own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class BoolListAssignerControlViewModel : AssignerControlViewModel
    {
        private List<bool> _boolListDisplayList = null;
        public event EventHandler<BoolListValueEventArgs> BoolListDisplayListChanged;

        public List<bool> BoolListDisplayList
        {
            get => _boolListDisplayList;
            set
            {
                // The same reference or an equal sequence counts as no change. A null list and an
                // empty list are still treated as different.
                if (Equals(value, _boolListDisplayList) || value != null && _boolListDisplayList != null && value.SequenceEqual(_boolListDisplayList))
                {
                    return;
                }

                _boolListDisplayList = value;
                OnPropertyChanged(nameof(BoolListDisplayList));
                OnPropertyChanged(nameof(Any));
                OnPropertyChanged(nameof(Count));
                // The event carries a new empty args object, so handlers read the list from the
                // view model.
                OnBoolListValueChanged(new BoolListValueEventArgs());
            }
        }

        private void OnBoolListValueChanged(BoolListValueEventArgs args)
        {
            BoolListDisplayListChanged?.Invoke(this, args);
        }

        protected override void HandleDisplay(ValueEventArgs args)
        {
            if (args is BoolListValueEventArgs boolListValueEventArgs)
            {
                // ToList makes a separate list, so later changes to the event's collection do not
                // affect the stored one.
                BoolListDisplayList = boolListValueEventArgs.BoolListValue.ToList();
            }

            if (args is IntListValueEventArgs intListValueEventArgs)
            {
                // Only positive numbers become true, so [0, 3, -1] gives [false, true, false].
                BoolListDisplayList = intListValueEventArgs.IntListValue.Select(value => value > 0).ToList();
            }

            if (args is BoolValueEventArgs boolValueEventArgs)
            {
                // A single bool is wrapped in a one-element list, so Count is 1 and Any is true.
                BoolListDisplayList = new List<bool> { boolValueEventArgs.BoolValue };
            }
        }

        /// <summary>
        /// Both are false or 0 for a null list as well as an empty one.
        /// </summary>
        public bool Any => _boolListDisplayList is { Count: > 0 };
        public int Count => _boolListDisplayList?.Count ?? 0;
    }
}
