/*
 * Exposes the metered components as IMeterable items and an event raised when they update.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IProvidesMeteredComponents
    {
        IEnumerable<IMeterable> MeteredComponents { get; }
        event System.EventHandler MeteredComponentsUpdated;
    }
}
