using System;
using System.Collections;
using System.Collections.Generic;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Tagging;
using System.Linq;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    /// Class_ for logicals tag cloud extensions.
    /// </summary>
    public static class LogicalsTagCloudExtensions
    {
        /// <summary>
        ///     Attempts to set target of tag cloud to domain of first logical in newly selected items.
        /// </summary>
        /// <param name="tagCloud">Tag cloud.</param>
        /// <param name="addedItems">Newly selected items.</param>
        public static bool TrySetTarget(this TagCloudViewModel tagCloud, IEnumerable addedItems)
        {
            if (addedItems == null)
                return false;

            // Only the first logical device among the added items becomes the target; others are
            // ignored.
            LogicalDeviceViewModel logical = addedItems.OfType<LogicalDeviceViewModel>().FirstOrDefault();

            if (logical == null)
                return false;

            tagCloud.Target = logical.Domain;

            return true;
        }

        /// <summary>
        ///     Attempts to clear target of tag cloud if it corresponds to a logical in single removed items.
        /// </summary>
        /// <param name="tagCloud">Tag cloud.</param>
        /// <param name="removedItems">Single removed item.</param>
        public static bool TryClearTarget(this TagCloudViewModel tagCloud, IEnumerable removedItems)
        {
            if (removedItems == null)
                return false;

            var currentDomainVm = tagCloud.Target as DomainViewModel;
            if (currentDomainVm == null)
                return false; // Target not domain

            // See if removed items correspond to current target
            IEnumerable<DomainViewModel> removedDomainVms = removedItems.OfType<LogicalDeviceViewModel>().Select(vm => vm.Domain);
            // Compared by reference, so the target is cleared only when it is the same
            // DomainViewModel instance held by a removed device.
            DomainViewModel domainViewModel = removedDomainVms.FirstOrDefault(vm => ReferenceEquals(vm, currentDomainVm));
            if (domainViewModel == null)
                return false; // No change

            // Clear target
            tagCloud.ResetTarget();
            return true;
        }
    }
}
