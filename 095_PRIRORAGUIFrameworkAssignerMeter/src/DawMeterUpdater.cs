/*
 * Turns a DAW control signal level into per-segment LED states and an overload flag.
 * SetMeterBarInfo and RefreshAndUpdate both refresh the metered level and then call UpdateState.
 * UpdateState builds a boolean array in which index 0 is the top segment and the last index is the
 * bottom. It pushes the array to the segment handler and the overload flag to the overload
 * handler, but only when the signal, the peak or the overload state has changed. Both handlers are
 * optional, and a handler that is not set is skipped.
 */
using System.Diagnostics;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class DawMeterUpdater
    {
        private static readonly SeverityTraceSource ms_diagnostics = new SeverityTraceSource("DawMeterUpdater");

        #region constructor
        public DawMeterUpdater(int numSegments)
        {
            m_numSegments = numSegments;
        }
        #endregion

        #region member functions
        public void SetDawMeterUpdateHandler(IHandlesSegmentedDawMeterUpdates handler)
        {
            m_meterBarUpdateHandler = handler;
        }

        public void SetOverloadHandler(IHandlesMeterOverloadUpdates handler)
        {
            m_overloadHandler = handler;
        }

        /// <summary>
        /// If the level's MeterInfo is null after the assignment, the method returns without
        /// refreshing. Any exception is traced and then rethrown to the caller.
        /// </summary>
        public void SetMeterBarInfo(SingleMeterBarInfo meterBarInfo)
        {
            try
            {
                m_meteredDawControlSignalLevel.MeterInfo = meterBarInfo;
                if ( m_meteredDawControlSignalLevel.MeterInfo == null )
                {
                    return;
                }

                RefreshAndUpdate();
            }
            catch ( System.Exception ex )
            {
                ms_diagnostics.TraceEvent(TraceEventType.Error, 0, string.Format("SetMeterBarInfo threw {0}", ex));
                throw;
            }
        }

        /// <summary>
        /// The flag is only read when the state changes, so a new value takes effect at the next
        /// change of signal, peak or overload.
        /// </summary>
        public void SetDisplayOverload(bool displayOverload)
        {
            m_displayOverload = displayOverload;
        }

        public void RefreshAndUpdate()
        {
            m_meteredDawControlSignalLevel.Refresh();
            UpdateMeterBar();
        }

        private void UpdateMeterBar()
        {
            UpdateState(m_meteredDawControlSignalLevel.SignalSegment,
                        m_meteredDawControlSignalLevel.PeakSegment,
                        m_meteredDawControlSignalLevel.IsOverloaded);
        }

        private void UpdateState(int signalSegment, int peakSegment, bool isOverloaded)
        {
            // Segment numbers outside the range 0 to m_numSegments are dropped silently, and the
            // stored state is left as it was.
            if ( signalSegment < 0 || signalSegment > m_numSegments || peakSegment < 0 || peakSegment > m_numSegments )
            {
                return;
            }

            // The stored values start at 0, 0 and false, so a first reading that matches them
            // pushes nothing.
            if ( signalSegment != m_signalSegment || peakSegment != m_peakSegment || isOverloaded != m_isOverloaded )
            {
                // new overload peak LED state
                var segmentStates = new bool[m_numSegments];

                var segNum = m_numSegments - 1;
                // Lights the bottom signalSegment entries. Example with 10 segments and a signal
                // of 3: indices 9, 8 and 7 are true.
                for ( var segIndex = 0; segIndex < m_numSegments; ++segIndex )
                {
                    segmentStates[segNum] = segIndex < signalSegment;
                    --segNum;
                }

                // A peak of 0 means no peak LED. Otherwise the peak lights index n-peak; for
                // example, a peak of 5 with 10 segments lights index 5, and a peak equal to n
                // lights index 0.
                if ( peakSegment > 0 )
                {
                    segmentStates[m_numSegments - peakSegment] = true;
                }

                if ( isOverloaded )
                {
                    // Overload shares the top entry, index 0, with the highest peak.
                    segmentStates[0] = true;
                }

                if ( m_meterBarUpdateHandler != null )
                {
                    m_meterBarUpdateHandler.UpdateSegmentLedStates(segmentStates);
                }

                m_signalSegment = signalSegment;
                m_peakSegment = peakSegment;

                if ( m_overloadHandler != null )
                {
                    // The overload is reported only when the display is enabled. The raw value is
                    // still stored below, so later changes are detected.
                    m_overloadHandler.UpdateOverloadState(isOverloaded && m_displayOverload);
                }

                m_isOverloaded = isOverloaded;
            }
        }
        #endregion

        #region private member variables

        private readonly int m_numSegments;
        private readonly MeteredDawControlSignalLevel m_meteredDawControlSignalLevel = new MeteredDawControlSignalLevel();
        private IHandlesSegmentedDawMeterUpdates m_meterBarUpdateHandler;
        private IHandlesMeterOverloadUpdates m_overloadHandler;
        private int m_signalSegment;
        private int m_peakSegment;
        private bool m_isOverloaded;
        private bool m_displayOverload = true;

        #endregion
    }
}
