using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.AudioServer.CentreSectionLib.DspRedundancy
{
    /// <summary>
    /// The state of one DSP engine (a redundancy rank): it has errors while any of its error state reporters is in
    /// error, shown on the LED function "&lt;rank&gt;DspHasErrors" that the status strip and the IO setup screens read.
    /// </summary>
    public sealed class DspStateMonitor
    {
        private readonly object m_lock = new object();
        private readonly List<IReportDspErrorState> m_reporters = new List<IReportDspErrorState>();
        private readonly ReadonlyLedAssignerFunction m_hasErrorsFunction;
        private bool m_hasErrors;

        internal DspStateMonitor(RedundancyRank rank)
        {
            m_hasErrorsFunction = new ReadonlyLedAssignerFunction(rank + "DspHasErrors", AssignerRegularity.Global, 0, 0, LedValueEventArgs.Off);
        }

        public void AddDspErrorStateReporter(IReportDspErrorState reporter)
        {
            lock (m_lock)
            {
                m_reporters.Add(reporter);
            }
            reporter.HasErrorStateChanged += OnHasErrorStateChanged;
            UpdateHasErrors();
        }

        private void OnHasErrorStateChanged(object sender, EventArgs e)
        {
            UpdateHasErrors();
        }

        private void UpdateHasErrors()
        {
            lock (m_lock)
            {
                bool hasErrors = m_reporters.Any(reporter => reporter.HasErrorState);
                if (hasErrors == m_hasErrors)
                {
                    return;
                }
                m_hasErrors = hasErrors;
                m_hasErrorsFunction.SendToDisplays(hasErrors ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }
    }
}
