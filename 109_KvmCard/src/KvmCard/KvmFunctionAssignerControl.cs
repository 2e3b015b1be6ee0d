using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.KvmCard;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace KvmCard
{
    /// <summary>
    /// Class to expose assigner control to server for KVM functions
    /// </summary>
    internal class KvmFunctionAssignerControl : AssignerControl
    {
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("KvmFunctionAssignerControl", SourceLevels.Information);
        private readonly KvmCardManager kvmCardManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmFunctionAssignerControl"/> class.
        /// </summary>
        /// <param name="manager">The KvmCardManager instance.</param>
        public KvmFunctionAssignerControl(KvmCardManager manager) : base("Kvm Function", AssignerRegularity.OutputHandler, AssignerRegularityHelper.Min(AssignerRegularity.OutputHandler))
        {
            kvmCardManager = manager;
        }

        #region IConfigurablePane Implementation

        /// <summary>
        /// Pass KVM function to card Manager for implementation
        /// </summary>
        /// <param name="e">The event args</param>
        public override void Display(ValueEventArgs e)
        {
            // Any other argument type is logged as an error and ignored.
            var assignerEvent = e as EnumValueEventArgs<KvmFunctions>;
            if (assignerEvent != null)
            {
                Tracer.TraceEvent(TraceEventType.Verbose, 0, "Sending value {0} to the KVM", assignerEvent.EnumValue);
                // The card manager carries out the function; this control only forwards it.
                kvmCardManager.SetKvmFunction(assignerEvent.EnumValue);
            }
            else
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Expected a KvmFunctions Enum");
            }
        }

        /// <summary>
        /// Does nothing here
        /// </summary>
        /// <param name="e">Not used</param>
        public override void Prepare(PrepareEventArgs e)
        {
        }
        #endregion
    }
}
