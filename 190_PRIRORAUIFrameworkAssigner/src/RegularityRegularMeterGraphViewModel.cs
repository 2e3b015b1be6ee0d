using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A meter graph that also knows the path (regularity and regular) its sources are metered on, and tells when it
    /// has been prepared (067's FFT analyser keeps a history per path).
    /// </summary>
    public class RegularityRegularMeterGraphViewModel : MeterGraphViewModel
    {
        public event Action Prepared;

        public AssignerRegularity Regularity { get; private set; }

        public int Regular { get; private set; }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // The path is set before the sources, so a handler of the source change reads the new path.
            if (e is RegularityRegularMeterGraphPrepareEventArgs args)
            {
                Regularity = args.Regularity;
                Regular = args.Regular;
            }
            base.HandlePrepare(e);
            Prepared?.Invoke();
        }
    }
}
