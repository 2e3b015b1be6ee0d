/*
 * Holds an enum value shown by an assigner control and the entries it may take. Matching prepare
 * args replace the entry list and display args replace Value. RequestSetValue sends a chosen value
 * out through EventAssignerControl without touching Value, so the local value changes only when a
 * display comes back.
 */
using System;
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class EnumAssignerControlViewModel<TEnum> : AssignerControlViewModel where TEnum : struct 
    {
        private TEnum _value;
        private ReadOnlyObservableCollection<TEnum> _validEnumEntries;

        public TEnum Value
        {
            get
            {
                return _value;
            }
            private set
            {
                // Equals skips notifications when a display repeats the current value; until the
                // first display, Value is default(TEnum).
                if (_value.Equals(value))
                {
                    return;
                }

                _value = value;
                OnValueChanged();
                OnPropertyChanged("Value");
            }
        }

        public ReadOnlyObservableCollection<TEnum> ValidEnumEntries
        {
            get { return _validEnumEntries; }
            protected set
            {
                // There is no equality check here, so every matching prepare raises both
                // notifications even if the entries are unchanged.
                _validEnumEntries = value;
                OnValidEnumEntriesChanged();
                OnPropertyChanged("ValidEnumEntries");
            }
        }

        public void RequestSetValue(TEnum value)
        {
            // With no control built yet, the request is dropped silently.
            if (EventAssignerControl != null)
            {
                EventAssignerControl.Send(new EnumValueEventArgs<TEnum>(value));
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            var spe = e as EnumPrepareEventArgs<TEnum>;
            if (spe != null)
            {
                // The entries are copied into a new collection and wrapped read-only, so views
                // cannot edit the list.
                ValidEnumEntries = new ReadOnlyObservableCollection<TEnum>(new ObservableCollection<TEnum>(spe.ValidEnumEntries));
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var sve = e as EnumValueEventArgs<TEnum>;
            if (sve == null)
            {
                return;
            }

            Value = sve.EnumValue;
        }

        public event EventHandler ValidEnumEntriesChanged;

        protected void OnValidEnumEntriesChanged()
        {
            ValidEnumEntriesChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ValueChanged;
        
        private void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        static EnumAssignerControlViewModel() { }

        public EnumAssignerControlViewModel() { }
    }
}
