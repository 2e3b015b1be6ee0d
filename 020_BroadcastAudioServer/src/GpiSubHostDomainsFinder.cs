/*
 * Gives shared, statically reachable access to the GPI and external GPI sub-hosts and to the GPI
 * numbers registered under them. Composition creates one shared instance and stores it in a static
 * field, so Instance works only after the container has built it. Lookups go through the injected
 * SubHostLookup, and asserts flag IDs outside the two GPIO sub-host IDs.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class GpiSubHostDomainsFinder
    {
        private readonly SubHostLookup _subHostLookup;
        private static GpiSubHostDomainsFinder _instance;

        [ImportingConstructor]
        private GpiSubHostDomainsFinder(SubHostLookup subHostLookup)
        {
            _subHostLookup = subHostLookup;
            // Stores the composed instance so that static callers of Instance can reach it.
            _instance = this;
        }

        private static readonly HashSet<SubHostID> GpioSubHosts = new HashSet<SubHostID>
        {
            SubHostID.Gpi,
            SubHostID.ExternalGpi
        };

        public static GpiSubHostDomainsFinder Instance
        {
            get
            {
                PriroraAssert.Assert(_instance != null, "MainSurfaceGpiDomainsFinder has not been composed yet.");
                return _instance;
            }
        }

        public SubHost GetSubHostForSubHostId(SubHostID subHostId)
        {
            // Only Gpi and ExternalGpi count as GPIO sub-host IDs for these lookups.
            if (!GpioSubHosts.Contains(subHostId))
            {
                PriroraAssert.Assert(false, "GetSubHostForSubHostId: Argument was not a valid GPIO SubHostID.");
            }
            var subHost = _subHostLookup.GetSubHost(subHostId);
            PriroraAssert.Assert(subHost != null);
            return subHost;
        }

        public IEnumerable<short> GetRegisteredGpiNumbersUnderSubHost(SubHostID subHostId)
        {
            if (!GpioSubHosts.Contains(subHostId))
            {
                PriroraAssert.Assert(false, "GetRegisteredGpiNumbersUnderSubHost: Argument was not a valid GPIO SubHostID.");
            }
            
            // Only the first sub-domain is used, cast to Slot. Its sub-domain indexes become the
            // GPI numbers, so children at indexes 1 and 4 yield 1 and 4.
            var surfaceSlot =_subHostLookup.GetSubHost(subHostId).SubDomains.Cast<Slot>().FirstOrDefault();
            // With no slot this returns an empty array; otherwise the projection is lazy and reads
            // the slot's sub-domains only when enumerated.
            return surfaceSlot == null ? new short[0] : surfaceSlot.SubDomains.Select(d => (short) d.Index);
        }
    }
}
