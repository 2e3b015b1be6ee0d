/*
 * Holds a list of strings received from an assigner control and exposes Any and Count for binding.
 * Display args carrying a string list replace it directly, and plain text args become a one-entry
 * list. Each real change raises PropertyChanged for the list, Any and Count, then
 * StringListDisplayListChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class StringListAssignerControlViewModel : AssignerControlViewModel
    {
        private List<string> _stringListDisplayList;
        public List<string> StringListDisplayList
        {
            get { return _stringListDisplayList; }
            set
            {
                // Check the list contents, not the referance itself, so ignore inner changes
                if (Equals(value, _stringListDisplayList) ||
                    value != null && _stringListDisplayList != null && value.SequenceEqual(_stringListDisplayList)) return;
                // For example, replacing ["a","b"] with a new list ["a","b"] raises nothing, but
                // going from null to an empty list does, because contents are compared only when
                // both lists are non-null.
                _stringListDisplayList = value;
                OnPropertyChanged("StringListDisplayList");
                OnPropertyChanged("Any");
                OnPropertyChanged("Count");
                OnStringListDisplayListChanged(new StringListValueEventArgs(value));
            }
        }

        public event EventHandler<StringListValueEventArgs> StringListDisplayListChanged;
        
        private void OnStringListDisplayListChanged(StringListValueEventArgs e)
        {
            StringListDisplayListChanged?.Invoke(this, e);
        }

        protected override void HandleDisplay(ValueEventArgs args)
        {
            var slve = args as StringListValueEventArgs;
            if (slve != null)
            {
                StringListDisplayList = slve.StringListValue; // OnPropertyChanged is in Setter above
            }

            var tve = args as TextValueEventArgs;
            if (tve != null)
            {
                // Text "x" becomes ["x"], built as a new list each time, so repeated text is still
                // caught by the content comparison.
                StringListDisplayList = new List<string> { tve.TxtValue };
            }
        }

        public bool Any
        {
            get { return StringListDisplayList != null && StringListDisplayList.Count > 0; }
        }

        public int Count
        {
            get { return StringListDisplayList?.Count ?? 0; }
        }

        public StringListAssignerControlViewModel()
        {
            _stringListDisplayList = null;
        }
    }
}
