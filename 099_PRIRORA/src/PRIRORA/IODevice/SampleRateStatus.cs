/*
 * Holds an optional sample rate and raises SampleRateChanging, then SampleRateChanged, around each
 * real change. Only derived classes can set the rate, and assigning the current value raises no
 * events.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice
{
    public class SampleRateStatus
    {
        #region Private members

        /// <summary>
        /// Starts null until a derived class first assigns a rate.
        /// </summary>
        private SampleRate? m_SampleRate;

        #endregion

        #region Sample rate event handling

        public SampleRate? SampleRate
        {
            get { return m_SampleRate; }
            protected set
            {
                if (m_SampleRate == value)
                {
                    return;
                }

                // Raised before the field changes, so handlers reading SampleRate still see the
                // old value while the args carry the new one.
                OnSampleRateChanging(new SampleRateEventArgs(value.Value));
                m_SampleRate = value;
                OnSampleRateChanged(new SampleRateEventArgs(m_SampleRate.Value));
            }
        }

        public event EventHandler<SampleRateEventArgs> SampleRateChanging;

        private void OnSampleRateChanging(SampleRateEventArgs e)
        {
            EventHandler<SampleRateEventArgs> handler = SampleRateChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<SampleRateEventArgs> SampleRateChanged;

        private void OnSampleRateChanged(SampleRateEventArgs e)
        {
            EventHandler<SampleRateEventArgs> handler = SampleRateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
