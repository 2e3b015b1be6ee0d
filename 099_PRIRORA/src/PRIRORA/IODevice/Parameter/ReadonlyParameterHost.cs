/*
 * Parameter host that reports CanBeWrittenTo as false, adds no prefix or suffix to parameter
 * names, and takes its trace source from the card it was built with.
 */
using PRIRORA.IONet.Parameters;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.Parameter
{
    public sealed class ReadonlyParameterHost : IHostsDeviceParameters
    {
        private readonly Families family;
        private SeverityTraceSource trace;

        public ReadonlyParameterHost(Card card, Families family)
        {
            // The trace source is read once here, so a null card throws at construction, and a
            // later change to the card's Trace is not picked up.
            Trace = card.Trace;
            this.family = family;
        }

        public SeverityTraceSource Trace
        {
            get { return trace; }
            private set { trace = value; }
        }

        public bool CanBeWrittenTo
        {
            get { return false; }
        }

        Families IHostsDeviceParameters.Family
        {
            get { return family; }
        }

        string IHostsDeviceParameters.ParameterNamePrefix
        {
            get { return string.Empty; }
        }

        string IHostsDeviceParameters.ParameterNameSuffix
        {
            get { return string.Empty; }
        }
    }
}
