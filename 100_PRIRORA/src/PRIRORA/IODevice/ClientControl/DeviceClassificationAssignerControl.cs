/*
 * Assigner control named DeviceClassification, at index 0, that holds the single classification
 * most recently displayed for its device and raises ValueChanged when that value actually changes.
 * Prepare with invalid output and empty displays reset it to Classification.None.
 */
using System;
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.ClientControl
{
    public sealed class DeviceClassificationAssignerControl : AssignerControl
    {
        public DeviceClassificationAssignerControl(AssignerRegularity regularity, int regular)
            : base("DeviceClassification", regularity, regular, 0)
        {
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DeviceClassificationAssignerControl");

        public event EventHandler ValueChanged;

        public Classification Value
        {
            get => currentValue;
            private set
            {
                if( currentValue.Equals( value ) )
                    return;
                // A null value is stored as Classification.None.
                currentValue = value ?? DefaultValue;
                OnValueChanged();
            }
        }


        public override void Prepare(PrepareEventArgs e)
        {
            if (e.OutputValid != OutputValidity.Valid)
                Value = DefaultValue;
        }

        public override void Display(ValueEventArgs e)
        {
            // Args of any other type are logged and leave Value unchanged.
            if (! (e is ClassificationsValueEventArgs valueEventArgs))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Unexpected args: {0}", (object)e);
            }
            else
            {
                Classification[] classifications = valueEventArgs.Classifications;
                if (classifications.Length > 1)
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Multiple classifications received by {0}", (object)this.Id);
                // Example: [A, B] logs a warning and sets A; [] sets None; a repeated A raises no
                // event because the setter returns early.
                this.Value = classifications.Length != 0 ? classifications[0] : DefaultValue;
            }
        }

        private static Classification DefaultValue => Classification.None;

        private Classification currentValue = DefaultValue;

        private void OnValueChanged()
        {
            // Copying the delegate first means a subscriber removed on another thread between the
            // check and the call cannot cause a null invocation.
            EventHandler eventHandler = this.ValueChanged;
            if (eventHandler == null)
                return;
            eventHandler(this, EventArgs.Empty);
        }
    }
}
