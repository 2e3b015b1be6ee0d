/*
 * Pairs a meter with a sample rate selector and converts sample counts into durations. The rate is
 * read once at construction and refreshed whenever the selector's value changes. LoadInScope loads
 * scoped children before building both controls under the scope extended with "Timer.".
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class TimerMeterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Assigner and related viewmodels

        private MeterViewModel _meter;

        public MeterViewModel Meter
        {
            get { return _meter; }
            private set { _meter = value; }
        }
        private EnumAssignerControlViewModel<SampleRate> _sampleRateEnum;

        public EnumAssignerControlViewModel<SampleRate> SampleRateEnum
        {
            get { return _sampleRateEnum; }
            private set { _sampleRateEnum = value; }
        }

        #endregion

        public TimerMeterViewModel()
        {
            AddChildren(new ViewModel[] { Meter = new MeterViewModel(),
                                          SampleRateEnum = new EnumAssignerControlViewModel<SampleRate>()});
            // Read before any display arrives, so the first rate comes from the enum's default
            // value.
            SampleRate = SampleRateHelper.Rate(SampleRateEnum.Value);
            SampleRateEnum.ValueChanged += OnSampleRateEnumValueChanged;
        }

        private double _sampleRate;
        private double SampleRate
        {
            get { return _sampleRate; }
            set { _sampleRate = value; }
        }

        private void OnSampleRateEnumValueChanged(object sender, EventArgs e)
        {
            // Runs only after the selector's Value setter sees a real change, so repeated displays
            // do not refresh the cached rate.
            SampleRate = SampleRateHelper.Rate(SampleRateEnum.Value);
        }

        public TimeSpan GetTimerDuration(double samples)
        {
            // For example, if Rate returns 48000, then 96000 samples give two seconds.
            return TimeSpan.FromSeconds(samples/SampleRate);
        }
        // Entry methods
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            Extensions.BuildAssignerControls(assignerScope.Extend("Timer."), new Dictionary<IBuildsAssignerControl, string>
            {
                { Meter, "Meter" },
                { SampleRateEnum, "SampleRateEnum" },
            });
        }
    }
}
