/*
 * Disposable builder that yields a sequence of PriroraConMonDeviceParameter objects when asked.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public interface IBuildsPriroraConMonDeviceParameters : IDisposable
    {
        IEnumerable<PriroraConMonDeviceParameter> BuildPriroraConMonDeviceParameters();
    }
}
