/*
 * Mirrors an assigner LED state into a flag that decides whether Dante subscription changes are
 * suppressed. Once the centre section is fully created, the control is hooked to a change handler
 * and assigned by id to a core function. Each LED update sets the flag, and the interface method
 * returns its inverse, so modification stays suppressed until an On status arrives.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace BroadcastAudioServer
{
    class DockingPaneQueue : PRIRORA.DanteRouting.ISuppressesDanteSubscriptionModification
    {
        #region Private fields
        /// <summary>
        /// Starts false, so suppression is reported until an LED update with status On is received.
        /// </summary>
        private bool _DspAutoConnect;
        private readonly AutoEventAssignerControl _autoConnectControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.OnChange, 0, 0);
        #endregion
        #region Constructors
        internal DockingPaneQueue()
        {
            PRIRORA.AudioServer.CentreSectionLib.CentreSection.CallWhenCentreSectionFullyCreated(OnCentreSectionFullyCreated);
        }
        #endregion
        #region Public methods
        internal bool ConnectDevice()
        {
            return _DspAutoConnect;
        }
        #endregion
        #region Private methods
        private void OnCentreSectionFullyCreated(object sender, EventArgs e)
        {
            this._autoConnectControl.DisplayChanged += AutoConnectChanged;

            Assigner.TheAssigner.AssignById(this._autoConnectControl, new FunctionId("DspConnectionPermitted", AssignerRegularity.OnRequest, 0, 0), AssignerFunctionLocation.Core);
        }
        private void AutoConnectChanged(object sender, ValueEventArgs e)
        {
            if (e == null)
                return;
            LedValueEventArgs led = e as LedValueEventArgs;
            if (led == null)
                return;
            // Any status other than On clears the flag.
            _DspAutoConnect = (led.LedStatus == LedStatus.On);
        }
        #endregion
        #region ISuppressesDanteSubscriptionModification members
        public bool IsDanteSubscriptionModificationSuppressed()
        {
            return !ConnectDevice();
        }
        #endregion
    }
}
