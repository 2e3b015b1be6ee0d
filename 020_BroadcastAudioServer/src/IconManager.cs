/*
 * Provides a shared, composed lookup of GPIO sub-hosts and of the GPI numbers registered beneath
 * them, reachable statically through Instance once composition has created it. Also supplies a
 * devices-behaviour specification that permits offline changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.ConsoleIO;
using PRIRORA.WelveZo.Device;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    [PartCreationPolicy(CreationPolicy.Shared)] // Singleton
    [Export]
    internal sealed class MainSurfaceGpiDomainsFinder
    {
        private readonly SubHostLookup subHostLookup;

        private static MainSurfaceGpiDomainsFinder instance;

        [ImportingConstructor]
        private MainSurfaceGpiDomainsFinder(SubHostLookup subHostLookup)
        {
            this.subHostLookup = subHostLookup;
            // Storing the composed object in a static field lets code that is not itself composed
            // reach it through Instance; reading Instance before this runs trips the assertion.
            MainSurfaceGpiDomainsFinder.instance = this;
        }

        /// <summary>
        /// The lookup methods accept only these two IDs, and GpioMultiIo2 is not among them.
        /// </summary>
        private static readonly HashSet<SubHostID> GpioSubHostIds =
            new HashSet<SubHostID> {SubHostID.GpiEu4, SubHostID.GpioMultiIo1};

        public static MainSurfaceGpiDomainsFinder Instance
        {
            get
            {
                PriroraAssert.Assert(MainSurfaceGpiDomainsFinder.instance != null,
                    "MainSurfaceGpiDomainsFinder has not been composed yet.");
                return MainSurfaceGpiDomainsFinder.instance;
            }
        }

        public SubHost GetSubHostForSubHostId(SubHostID subHostId)
        {
            if (!MainSurfaceGpiDomainsFinder.GpioSubHostIds.Contains(subHostId))
            {
                PriroraAssert.Assert(false, "GetSubHostForSubHostId: Argument was not a valid GPIO SubHostID.");
            }

            var subHost = this.subHostLookup.GetSubHost(subHostId);
            PriroraAssert.Assert(subHost != null);
            return subHost;
        }

        public IEnumerable<short> GetRegisteredGpiNumbersUnderSubHost(SubHostID subHostId)
        {
            if (!MainSurfaceGpiDomainsFinder.GpioSubHostIds.Contains(subHostId))
            {
                PriroraAssert.Assert(false, "GetRegisteredGpiNumbersUnderSubHost: Argument was not a valid GPIO SubHostID.");
            }

            var subHost = this.subHostLookup.GetSubHost(subHostId);
            // Only the first sub-domain is used. Cast throws InvalidCastException if that
            // sub-domain is not a Slot, and a sub-host with no sub-domains gives null here.
            var slot = subHost.SubDomains.Cast<Slot>().FirstOrDefault();
            // Select is deferred, so the indices are read when the caller enumerates. Without a
            // slot the caller gets an empty array rather than null.
            return null != slot
                ? slot.SubDomains.Select(domain => (short)domain.Index)
                : new short[0];
        }
    }

    internal sealed class DevicesBehaviourSpecification : ISpecifiesDevicesBehaviour
    {
        public DevicesBehaviourSpecification()
        {
        }

        /// <summary>
        /// Always true, whatever the device state.
        /// </summary>
        public bool AllowsOfflineChanges => true;
    }
}
