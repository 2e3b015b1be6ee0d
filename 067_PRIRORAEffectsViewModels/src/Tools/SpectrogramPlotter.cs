using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.Effects.ViewModels.Tools
{
	/// <summary>
	/// Coordinates drawing spectrogram history from FftAnalyserHistory
	/// </summary>
	public class SpectrogramPlotter
	{
		private readonly IPlotsSpectrogram m_plotsSpectrogram;
		private readonly object m_lock = new object();

		private FftAnalyserHistory m_history;
		private TimeSpan m_timeResolution = TimeSpan.Zero;
		private FftAnalyserDisplay m_display;
        /// <summary>
        /// Time up to which columns have been drawn. Null means nothing has been drawn and the next
        /// update starts from the beginning of the history.
        /// </summary>
        private DateTime? m_lastDateTimePlotted;

		public SpectrogramPlotter(IPlotsSpectrogram plotsSpectrogram)
		{
            PriroraAssert.Assert(plotsSpectrogram != null);

			m_plotsSpectrogram = plotsSpectrogram;
		}

		public TimeSpan TimeResolution
		{
			get
			{
				return m_timeResolution;
			}
			private set
			{
				m_timeResolution = value;
			}
		}

		/// <summary>
		/// The old history's handlers are removed before the new ones are added, so a replaced
		/// history no longer drives redraws. Assigning the same instance again does nothing.
		/// </summary>
		public void SetHistory(FftAnalyserHistory history)
		{
			if (m_history != history) {
                if (m_history != null) {
                    // Unsubscribe from history events
                    m_history.NewValuesWritten -= Handle_NewValuesWritten;
                    m_history.NewSeriesStarted -= Handle_NewSeriesStarted;
                    m_history.Cleared -= Handle_Cleared;
                }

				m_history = history;

				if (m_history != null) {
                    // Subscribe to history events
					m_history.NewValuesWritten += Handle_NewValuesWritten;
					m_history.NewSeriesStarted += Handle_NewSeriesStarted;
					m_history.Cleared += Handle_Cleared;

					ReloadEntireHistory();
				}
			}
		}

		private void Handle_NewValuesWritten(FftAnalyserValues values)
		{
            this.UpdatePlot(
                restoring: false,
                currentSeriesHasFinished: false);
		}

		/// <summary>
		/// A new series restarts the time base at its year zero, so the next column is measured
		/// from there.
		/// </summary>
		private void Handle_NewSeriesStarted(DateTime yearZero)
		{
            this.m_lastDateTimePlotted = yearZero;
		}

		private void Handle_Cleared()
		{
            this.ReloadEntireHistory();
		}

		public void SetTimeResolution(TimeSpan timeResolution)
		{
			if (this.TimeResolution != timeResolution) {
                this.TimeResolution = timeResolution;
                // A zero resolution disables plotting, because UpdatePlot returns early, so there
                // is no reload to do.
                if (this.TimeResolution != TimeSpan.Zero) {
                    // Refresh
                    this.ReloadEntireHistory();
                }
			}
		}

		public void SetDisplay(FftAnalyserDisplay display)
		{
			if (m_display != display) {
				m_display = display;
				this.ReloadEntireHistory();
			}
		}

        /// <summary>
        /// The plotted time is cleared before the plot, so the following update walks the whole
        /// history from index 0 in restore mode.
        /// </summary>
        public void ReloadEntireHistory()
        {
            m_lastDateTimePlotted = null;
            m_plotsSpectrogram.ClearPlot();
            this.UpdatePlot(restoring: true, currentSeriesHasFinished: true);
        }

        /// <summary>
        /// Current series has finished - plot any remaining values
        /// </summary>
        public void FinaliseCurrentSeries()
        {
            this.UpdatePlot(
                restoring: false,
                currentSeriesHasFinished: true);
        }

		/// <summary>
		/// The lock keeps history event updates and explicit reloads from interleaving column
		/// state.
		/// </summary>
		public void UpdatePlot(bool restoring = false, bool currentSeriesHasFinished = false)
		{
			lock (m_lock) {
				var values = m_history?.Values;

                if (values == null 
                    || values.Length == 0 
                    || this.TimeResolution == TimeSpan.Zero
                    || !m_plotsSpectrogram.IsAbleToPlot()) {
                    return;
                }

                // Find a point in the history to start from.

                // Default start index is 0
                int startIndex = 0;

                if (m_lastDateTimePlotted != null) {
                    // We already have some values - start at the last value
                    startIndex = values.Length - 1;

                    // Search until time of last value plotted (might have been restored)
                    for (; startIndex >= 0; startIndex--) {
                        // Scanning backwards finds the last value older than the last plotted
                        // time. The value after it is the first one not yet drawn.
                        if (values[startIndex].Timestamp < m_lastDateTimePlotted) {
                            break;
                        }
                    }

                    // Increment to index of the next value

                    ++startIndex;

                    if (startIndex == values.Length) {
                        // At end of history - nothing new to plot
                        return;
                    }
                }

                if (startIndex == 0) {
                    // No previous value - set to time of first plot (in restore mode)
                    m_lastDateTimePlotted = values[0].Timestamp;
                }

                DateTime yearZero = values[startIndex].YearZero;
                // The end of the current column. A value whose timestamp reaches this closes the
                // column.
                DateTime? time = m_lastDateTimePlotted + TimeResolution;
                FftAnalyserValues values0 = null;
                // Number of rows the next column spans. It grows when values skip over whole
                // resolution steps, e.g. a gap of 3 steps draws one column 3 rows tall.
                int i = 1;

                for (int iStart = startIndex; iStart < values.Length; iStart++) {
                    // A changed year zero starts a new series, so the pending column is flushed
                    // and timing restarts from the new year zero.
                    if (yearZero != values[iStart].YearZero) {
                        // Year zero has changed - end of a series
                        // Plot values at the start of the pane
                        if (values0 != null) {
                            m_plotsSpectrogram.DrawRows(
                                i, 
                                values0.GetDbValues(m_display),
                                restoring);
                        }
                        // Values at index 0 have the year zero
                        yearZero = values[iStart].YearZero;
                        m_lastDateTimePlotted = yearZero;
                        time = m_lastDateTimePlotted + TimeResolution;
                        // Start taking new max from the start of the pane
                        values0 = null;
                        i = 1;
                    }

                    // The first value of a column advances the column end past its timestamp,
                    // counting skipped steps in i, then seeds the column with a copy so later
                    // maxima don't alter the history entry.
                    if (values0 == null) {
                        // Initialise values0 and time
                        while (time <= values[iStart].Timestamp) {
                            time += TimeResolution;
                            ++i;
                        }
                        values0 = new FftAnalyserValues(values[iStart].Values);
                    }
                    else if (time <= values[iStart].Timestamp) {
                        // Past the next time value limit

                        // Plot historic values0
                        m_plotsSpectrogram.DrawRows(
                            i, 
                            values0.GetDbValues(m_display),
                            restoring);

                        // Pretend m_lastDateTimePlotted was that time
                        m_lastDateTimePlotted = time;
                        time = m_lastDateTimePlotted + TimeResolution;

                        // Start taking new max from current time limit
                        values0 = null;
                        i = 1;
                        // Process the current value again so it seeds the next column
                        --iStart;
                    }
                    else {
                        
                        // Current message time is less than the time limit. Accumulate max of display column
                        values0.TakeMax(m_display, values[iStart].Values);
                    }
                }

                // The last column is normally held back because more values may still fall into
                // it. It is only drawn once the series is known to be complete.
                if (currentSeriesHasFinished) {
                    // If there is a series of messages at the end of the history, it is highly likely the final
                    // message in the series will end up in our column max. We plot that now.
                    if (values0 != null) {
                        m_plotsSpectrogram.DrawRows(
                            i, 
                            values0.GetDbValues(m_display),
                            restoring);
                        m_lastDateTimePlotted = time;
                    }
                }
			}
		}
	}
}
