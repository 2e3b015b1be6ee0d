/*
 * Mirrors a Blacklight reporter's HasErrors as this object's error state for the DSP state monitor
 * of the given redundancy rank. The state is seeded from the reporter at construction and then
 * updated on each HasErrorsChanged. HasErrorStateChanged fires only when the value actually flips.
 */
using System;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.AudioServer.CentreSectionLib.DspRedundancy;

namespace BroadcastAudioServer
{
    internal class DspErrorStateReporter : IReportDspErrorState
	{
		private bool hasErrorState;
		
		private readonly BlacklightErrorStatusReporter errorStatusReporter;
        
		/// <summary>
		/// Registers with the monitor for the given rank before subscribing, so the monitor knows
		/// this reporter, with the reporter's current error state, from construction.
		/// </summary>
		internal DspErrorStateReporter(RedundancyRank rank, BlacklightErrorStatusReporter reporter)
		{
			hasErrorState = reporter.HasErrors;
			Singleton<GlobalDspStateMonitor>.Instance.GetMonitorByRank(rank).
				AddDspErrorStateReporter(this);

			errorStatusReporter = reporter;
			reporter.HasErrorsChanged += OnReporterHasErrorsChanged;
        }

        public bool HasErrorState
		{
			get
			{
				return hasErrorState;
			}

			private set
            {
                // Repeated notifications with the same value, such as true then true, raise no
                // event.
                if (hasErrorState == value)
                    return;

                hasErrorState = value;

                OnHasErrorStateChanged();
            }
		}

		private void OnReporterHasErrorsChanged(object sender, EventArgs e)
		{
            HasErrorState = errorStatusReporter.HasErrors;
		}

		public event EventHandler HasErrorStateChanged;

        protected virtual void OnHasErrorStateChanged()
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null reference.
            EventHandler eventHandler = HasErrorStateChanged;
            if (eventHandler != null) eventHandler(this, EventArgs.Empty);
        }
	}
}
