/*
 * A read-only detailed-bar function that starts at 0. On every TotalStartProgressChanged event, it
 * sends the start sequencer's total startup percentage to its displays.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.AssignerLib;

namespace PRIRORA.AppManager.Functions
{
    public class AppAggregateLoadingFunction : ReadonlyRealAssignerFunction
    {
        public AppAggregateLoadingFunction(string funcName, string[] legends)
            : base(funcName, AssignerRegularity.Local, 0, 0, DisplayAs.DetailedBar, 0, 0d, 100d) // Initial value of AI is 0.
        {
            AddLegends(legends);
            SystemStartSequencerClient.Instance.TotalStartProgressChanged += ProgressChanged;
        }

        public void ProgressChanged(object sender, SystemStartSequencerClient.TotalStartProgressEventArgs e)
        {
            SendToDisplays(new RealValueEventArgs(e.StartupPercent));
        }

        /// <summary>
        /// Incoming values are ignored; the function only outputs.
        /// </summary>
        protected override void Input(ValueEventArgs e) { }
    }
}
