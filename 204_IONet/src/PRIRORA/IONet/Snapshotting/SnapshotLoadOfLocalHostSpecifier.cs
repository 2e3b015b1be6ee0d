using System;
using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Snapshotting
{
    /// <summary>
    /// Says which sub-domains of the local host are loaded from a snapshot (a program's own choice, e.g. 020's GPIO
    /// sub-hosts).
    /// </summary>
    public interface ISpecifiesSnapshotLoadOfLocalHost
    {
        /// <summary>The sub-domains of <paramref name="host"/> to load, or null when none of them is.</summary>
        HashSet<Domain> GetSubDomainsToLoadFromSnapshot(Host host);
    }

    /// <summary>
    /// Specifies the snapshot load of the local host by delegating to the specifier the program registers.
    /// </summary>
    public sealed class SnapshotLoadOfLocalHostSpecifier : ISpecifiesSnapshotLoadOfLocalHost
    {
        private static readonly Lazy<SnapshotLoadOfLocalHostSpecifier> instance =
            new Lazy<SnapshotLoadOfLocalHostSpecifier>(() => new SnapshotLoadOfLocalHostSpecifier());

        private ISpecifiesSnapshotLoadOfLocalHost registeredSpecifier;

        private SnapshotLoadOfLocalHostSpecifier()
        {
        }

        public static SnapshotLoadOfLocalHostSpecifier Instance => instance.Value;

        public void RegisterSpecifier(ISpecifiesSnapshotLoadOfLocalHost specifier)
        {
            PriroraAssert.Assert(registeredSpecifier == null, "Specifier already set.");
            registeredSpecifier = specifier;
        }

        /// <summary>None of the local host's sub-domains is loaded while no specifier is registered.</summary>
        public HashSet<Domain> GetSubDomainsToLoadFromSnapshot(Host host)
        {
            return registeredSpecifier?.GetSubDomainsToLoadFromSnapshot(host);
        }
    }
}
