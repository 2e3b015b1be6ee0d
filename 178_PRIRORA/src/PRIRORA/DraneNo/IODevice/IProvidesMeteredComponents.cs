using System;
using System.Collections.Generic;

namespace PRIRORA.DraneNo.IODevice
{
    // Interface exists to allow meter slots to change dynamically based on
    // changes in the underlying device parameter ranges.
    public interface IProvidesMeteredComponents
    {
        // A collection of components for which we wish for metering.
        IEnumerable<IMeterable> MeteredComponents { get; }

        /// <summary>
        /// Raised when the metered components change, so slot numbers are written again.
        /// </summary>
        event EventHandler MeteredComponentsUpdated;
    }
}
