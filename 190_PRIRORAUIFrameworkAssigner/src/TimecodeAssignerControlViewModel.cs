/*
 * Converts timecode display values into a TimeFromTimecode built from the timecode and its own
 * frame rate, and publishes it via PropertyChanged and TimecodeValueChanged.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.UIFramework.Assigner
{
    public class TimecodeAssignerControlViewModel : AssignerControlViewModel
    {
        private TimeFromTimecode _timecodeValue;

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var ve = e as TimecodeValueEventArgs;
            if (ve != null)
            {
                // A new instance is built on every display; other arg types leave the value
                // unchanged.
                TimecodeValue = new TimeFromTimecode(ve.Timecode.FrameRate, ve.Timecode);
            }
        }

        public TimecodeAssignerControlViewModel()
        {
        }

        public TimeFromTimecode TimecodeValue
        {
            get { return _timecodeValue; }
            private set
            {
                // Repeats are skipped only when == reports the new value equal to the stored one.
                if (value == _timecodeValue) return;
                _timecodeValue = value;
                OnPropertyChanged("TimecodeValue");
                OnTimecodeValueChanged();
            }
        }

        public event EventHandler TimecodeValueChanged;

        protected virtual void OnTimecodeValueChanged()
        {
            TimecodeValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
