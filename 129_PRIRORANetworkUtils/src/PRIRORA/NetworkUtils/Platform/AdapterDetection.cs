using System;
using System.Collections.Generic;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// How a product finds each of its adapters: one action per adapter role, which picks the
    /// adapter's unique identifier from the available ones (empty or null when none fits).
    /// </summary>
    public abstract class AdapterDetection
    {
        public Dictionary<NetAdapterId, Func<List<string>, string>> DetectionActions { get; protected set; }

        /// <summary>
        /// The adapter's position in the wiring order, 0 when unknown.
        /// </summary>
        public abstract int IdentifyAdapterPcbOrder(string hardwareName, string pnpIdString);
    }
}
