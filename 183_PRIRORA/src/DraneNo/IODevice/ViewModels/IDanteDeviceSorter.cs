/*
 * Sorter contract for the Dante device list, adding a change event, a description and ordering of
 * device view models to IGenericSorter.
 */
using System;
using PRIRORA.UIFramework.Sorter;
using System.Collections.Generic;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IDanteDeviceSorter : IGenericSorter<DanteDeviceSortParameter>
    {
        event EventHandler SorterParametersChanged;
        string Description { get; }
        IEnumerable<DanteDeviceViewModel> GetSortedNodes(IEnumerable<DanteDeviceViewModel> nodes);
    }
}
