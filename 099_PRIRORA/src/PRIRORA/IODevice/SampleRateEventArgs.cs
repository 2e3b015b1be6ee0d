/*
 * Event data carrying one SampleRate value, set at construction and read-only afterwards.
 * SampleRateStatus uses it for both its changing and changed notifications.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice
{
    public class SampleRateEventArgs : EventArgs
    {
        #region Constructors

        public SampleRateEventArgs(SampleRate sampleRate)
        {
            m_SampleRate = sampleRate;
        }

        #endregion

        #region Properties

        public SampleRate SampleRate
        {
            get { return m_SampleRate; }
        }

        #endregion

        #region Private members

        private readonly SampleRate m_SampleRate;

        #endregion
    }
}
