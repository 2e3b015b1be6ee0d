/*
 * Mirrors a real-valued control as integers. Prepare events supply the travel range as Min and
 * Max, display events supply the current value, and RequestSetValue sends a new value back through
 * the assigner control. Each property setter ignores an unchanged value. Otherwise it stores the
 * value, fires its C# event and raises property notification, so subclasses can react through
 * either the overrides or the events.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using NetworkTypes;

    public class RealAsIntAssignerControlViewModel : AssignerControlViewModel
    {
        private int realAsIntValue;

        private int min;

        private int max;

        public RealAsIntAssignerControlViewModel ()
        {
        }

        /// <summary>
        /// Gets the current value rounded to an int.
        /// </summary>
        public int RealAsIntValue
        {
            get
            {
                return this.realAsIntValue;
            }

            private set
            {
                if (value == this.realAsIntValue)
                {
                    return;
                }

                this.realAsIntValue = value;
                // Notification comes before the event here, while Min and Max fire their events
                // first; in every case the field is already updated when handlers run.
                this.OnPropertyChanged(() => this.RealAsIntValue);
                this.OnRealAsIntValueChanged();
            }
        }

        public int Min
        {
            get
            {
                return this.min;
            }

            private set
            {
                if (this.min == value)
                {
                    return;
                }

                this.min = value;
                this.OnMinChanged();
                this.OnPropertyChanged(() => this.Min);
            }
        }

        public int Max
        {
            get
            {
                return this.max;
            }

            private set
            {
                if (this.max == value)
                {
                    return;
                }

                this.max = value;
                this.OnMaxChanged();
                this.OnPropertyChanged(() => this.Max);
            }
        }

        protected override void HandlePrepare (PrepareEventArgs e)
        {
            var realPrepareEventArgs = e as RealPrepareEventArgs;
            // Prepare args of any other type leave Min and Max unchanged.
            if (realPrepareEventArgs != null)
            {
                // For a floating-point travel value, Convert.ToInt32 rounds to the nearest integer
                // with ties to even, so 2.5 gives 2 and 3.5 gives 4; out-of-range values throw
                // OverflowException.
                this.Min = Convert.ToInt32(realPrepareEventArgs.TravelMin);
                // Min is set before Max, so a MinChanged handler still sees the old Max.
                this.Max = Convert.ToInt32(realPrepareEventArgs.TravelMax);
            }
        }

        protected override void HandleDisplay (ValueEventArgs e)
        {
            var realValueEventArgs = e as RealValueEventArgs;
            if (realValueEventArgs != null)
            {
                // The integer comes ready-made from the args; this class does no rounding of the
                // value itself.
                this.RealAsIntValue = realValueEventArgs.RealValueAsInt;
            }
        }

        public event EventHandler RealAsIntValueChanged;

        protected virtual void OnRealAsIntValueChanged ()
        {
            // Copying the delegate to a local keeps the call from failing if the last subscriber
            // detaches between the null check and the call.
            var handler = this.RealAsIntValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler MaxChanged;

        protected virtual void OnMaxChanged ()
        {
            var handler = this.MaxChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler MinChanged;

        protected virtual void OnMinChanged ()
        {
            var handler = this.MinChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public virtual void RequestSetValue (int newIntValue)
        {
            // Without an attached control the request is dropped; RealAsIntValue changes only when
            // a display event comes back, never from this call.
            if (this.EventAssignerControl == null)
            {
                return;
            }

            this.EventAssignerControl.Send(new RealValueEventArgs(newIntValue));
        }
    }
}
