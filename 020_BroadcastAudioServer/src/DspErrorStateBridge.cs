/*
 * Bridges a reporter's error flag into the DSP error-state contract for one redundancy rank. The
 * constructor seeds the state from the reporter, registers with that rank's monitor, and then
 * subscribes to reporter changes. Each change sets the property, whose setter raises
 * HasErrorStateChanged only when the value actually differs.
 */
using System;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.AudioServer.CentreSectionLib;
using PRIRORA.UtilsLib;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.AudioServer.CentreSectionLib.DspRedundancy;

namespace BroadcastAudioServer
{
    class DspErrorStateBridge : IReportDspErrorState
    {
        #region Private fields
        private bool _DspErrorState;

        private readonly BlacklightErrorStatusReporter errorStatusReporter;
        #endregion
        #region Constructors
        internal DspErrorStateBridge(RedundancyRank rank, BlacklightErrorStatusReporter reporter)
        {
            // Registration with the rank's monitor happens before the reporter is stored and
            // subscribed; the initial error state is taken from the reporter beforehand.
            _DspErrorState = reporter.HasErrors;
            Singleton<GlobalDspStateMonitor>.Instance.GetMonitorByRank(rank).AddDspErrorStateReporter(this);
            this.errorStatusReporter = reporter;
            reporter.HasErrorsChanged += ReporterErrorStatusChanged;
        }
        #endregion
        #region Public members
        public bool HasErrorState
        {
            get { return _DspErrorState; }
            private set
            {
                // Repeated notifications with an unchanged value return here, so listeners see
                // only real transitions, for example false to true.
                if (_DspErrorState == value)
                    return;
                _DspErrorState = value;
                RegisterAddin();
            }
        }
        #endregion
        #region Private methods
        private void ReporterErrorStatusChanged(object sender, EventArgs e)
        {
            this.HasErrorState = errorStatusReporter.HasErrors;
        }
        #endregion
        #region Event members

        public event EventHandler HasErrorStateChanged;
        protected virtual void RegisterAddin()
        {
            // Copying the delegate to a local prevents a race where the last handler unsubscribes
            // between the null check and the call.
            EventHandler temp = HasErrorStateChanged;
            if (temp != null)
                temp(this, EventArgs.Empty);
        }
        #endregion
    }
}
