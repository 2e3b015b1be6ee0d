/*
 * Tracks whether a DSP connection is permitted. Once the centre section is fully created, it binds
 * an automatic control to the DspConnectionPermitted function and reads the control's LED state on
 * each display change. Until such a change arrives the flag is false, so Dante subscription
 * modification stays suppressed.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DanteRouting;
using PRIRORA.UtilsLib;
using PRIRORA.AudioServer.CentreSectionLib;
using PRIRORA.NetworkTypes;

namespace BroadcastAudioServer
{
    // 005 also declares a namespace Assigner.
    using Assigner = PRIRORA.AssignerLib.Assigner;
    internal class DspConnectionPermittedMonitor: ISuppressesDanteSubscriptionModification
    {
        private bool dspConnectionPermitted;
        private readonly AutoEventAssignerControl automaticControl =
            new AutoEventAssignerControl("Automatic");

        internal DspConnectionPermittedMonitor()
        {
            CentreSection.CallWhenCentreSectionFullyCreated(OnCentreSectionFullyCreated);
        }

        internal bool IsDspConnectionPermitted()
        {
            return dspConnectionPermitted;
        }

        private void OnCentreSectionFullyCreated(object sender, EventArgs e)
        {
            // Subscribed before AssignById so that display changes raised by the assignment are
            // seen.
            automaticControl.DisplayChanged += OnAutomaticControlDisplayChanged;

            Assigner.TheAssigner.AssignById(
                automaticControl,
                new FunctionId("DspConnectionPermitted"));
        }

        private void OnAutomaticControlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e == null)
                return;
            var ledEventArgs = e as LedValueEventArgs;
            if (ledEventArgs == null)
                return;
            // Any LED status other than On counts as not permitted. Value events that are not LED
            // events leave the flag unchanged.
            dspConnectionPermitted = (ledEventArgs.LedStatus == LedStatus.On);
        }

        public bool IsDanteSubscriptionModificationSuppressed()
        {
            return !IsDspConnectionPermitted();
        }
    }
}
