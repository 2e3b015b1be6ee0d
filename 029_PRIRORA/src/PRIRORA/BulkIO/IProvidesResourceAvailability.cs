using System;
using System.Collections.Generic;

namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Provides access to resources and events to indicate when resources are modified.
    /// </summary>
    public interface IProvidesResourceAvailability<TResource>
    {
        /// <summary>
        /// Gets a current list of available resources.
        /// </summary>
        IEnumerable<TResource> AvailableResources { get; }

        /// <summary>
        /// Gets a current list of ports and their secondary resources.
        /// </summary>
        Dictionary<TResource, IProvidesResourceAvailability<TResource>> AvailableSecondaryResources { get; }

        /// <summary>
        /// Event which indicates when list of available resources changes.
        /// </summary>
        event EventHandler ResourceAvailabilityChanged;
    }
}
