/*
 * Narrows a real-as-integer assigner control to a set of allowed integer values received with
 * prepare events. It rounds each allowed real to an int, and RequestSetValue drops requests
 * outside the set before they reach the base control. A null set means no restriction. Changes to
 * the set raise both a property notification and ValidValuesChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.UIFramework.Assigner
{
    public class RestrictedRealAsIntAssignerControlViewModel : RealAsIntAssignerControlViewModel
    {
        public HashSet<int> ValidValues
        {
            get { return _validValues; }
            private set
            {
                _validValues = value;
                OnPropertyChanged("ValidValues");
                OnValidValuesChanged();
            }
        }

        public event EventHandler ValidValuesChanged;

        void OnValidValuesChanged()
        {
            var copy = ValidValuesChanged;
            copy?.Invoke(this, EventArgs.Empty);
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Base preparation always runs first, whether or not the arguments carry a valid-value
            // list.
            base.HandlePrepare(e);
            var eventArgs = e as RestrictedRealPrepareEventArgs;
            if (eventArgs == null)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Unexpected PrepareEventArgs.");
                // Unexpected arguments remove the restriction instead of keeping the previous set.
                ValidValues = null;
                return;
            }
            BuildValidValueSet(eventArgs.ValidValues);
        }

        void BuildValidValueSet(IEnumerable<double> doubleValidRange)
        {
            if (doubleValidRange == null)
            {
                ValidValues = null;
                return;
            }

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.7 gives 3, 2.5
            // gives 2 and 3.5 gives 4. Values that round to the same integer collapse into one
            // entry. An empty sequence gives an empty set that rejects every request.
            var newValidValues = new HashSet<int>();
            foreach (var doubleValue in doubleValidRange)
            {
                newValidValues.Add(Convert.ToInt32(doubleValue));
            }
            ValidValues = newValidValues;
        }

        // ReSharper disable once MemberHidesStaticFromOuterClass
        static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("RestrictedRealAsIntAssignerControlViewModel", SourceLevels.Warning);
        private HashSet<int> _validValues;

        public override void RequestSetValue(int newIntValue)
        {
            // Null means unrestricted; rejected requests are traced at Information level and are
            // not passed on.
            if (ValidValues != null && !ValidValues.Contains(newIntValue))
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "Requested input value is not a valid value.");
                return;
            }
            base.RequestSetValue(newIntValue);
        }
    }
}
