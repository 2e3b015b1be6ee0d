/*
 * Wraps a given sequence of ConMon device parameters and hands it out through
 * IBuildsPriroraConMonDeviceParameters; Dispose does nothing.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System;
    using System.Collections.Generic;

    public sealed class PriroraConMonDeviceParametersProvider : IBuildsPriroraConMonDeviceParameters, IDisposable
    {
        // Fields
        private readonly System.Collections.Generic.IEnumerable<PriroraConMonDeviceParameter> priroraConMonDeviceParameters;

        // Constructors
        public PriroraConMonDeviceParametersProvider(IEnumerable<PriroraConMonDeviceParameter> priroraConMonParameters)
        {
            this.priroraConMonDeviceParameters = priroraConMonParameters;
        }

        // Methods
        public void Dispose() { }

        IEnumerable<PriroraConMonDeviceParameter> IBuildsPriroraConMonDeviceParameters.BuildPriroraConMonDeviceParameters()
        {
            // The stored reference itself is returned, so a deferred sequence is re-evaluated on
            // each enumeration, and a null argument comes back as null.
            return this.priroraConMonDeviceParameters;
        }
    }
}
