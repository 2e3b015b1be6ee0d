using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Names the regularity that an event concerns.</summary>
    public class AssignerRegularityEventArgs : EventArgs
    {
        public AssignerRegularityEventArgs(AssignerRegularity regularity)
        {
            Regularity = regularity;
        }

        public AssignerRegularity Regularity { get; }
    }
}
