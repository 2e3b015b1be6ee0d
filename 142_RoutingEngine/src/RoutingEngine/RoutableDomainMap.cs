/*
 * Maps keys to domains and, in reverse, domain addresses to keys, keeping both dictionaries under
 * one non-recursive reader-writer lock. Add and Remove change both dictionaries inside a single
 * write lock, and lookups take the read lock. Address lookups depend on how far the address is
 * qualified: IO addresses must match exactly, component addresses can fall back to the key at
 * their nesting address, and any other qualification finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal sealed class RoutableDomainMap<TKey>
        where TKey : class
    {
        private readonly ReaderWriterLockSlim syncLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Paired with keysByAddress: Add inserts into both, and Remove(TKey) deletes from both,
        /// using the stored domain's address.
        /// </summary>
        private readonly Dictionary<TKey, Domain> domainsByKey = new Dictionary<TKey, Domain>();
        private readonly Dictionary<Address, TKey> keysByAddress = new Dictionary<Address, TKey>();

        //-------------------------------------------------------------------
        public TKey[] Keys
        {
            get
            {
                // Copied to an array inside the read lock, so callers can enumerate it without
                // holding the lock.
                using (syncLock.Read())
                    return domainsByKey.Keys.ToArray();
            }
        }

        //-------------------------------------------------------------------
        public bool Add(TKey key,
            Domain domain)
        {
            // Both duplicate checks run before either insertion, so a conflict throws
            // ArgumentException and leaves both dictionaries unchanged; the method never returns
            // false. A null key makes the Dictionary calls throw ArgumentNullException.
            syncLock.EnterWriteLock();
            try
            {
                if (domainsByKey.ContainsKey(key))
                {
                    throw new ArgumentException(string.Format("Key {0} is already present in collection", key), "key");
                }

                if (keysByAddress.ContainsKey(domain.Address))
                {
                    throw new ArgumentException(string.Format("Key {0} is already present in collection", domain.Address), "domain");
                }
                domainsByKey.Add(key, domain);
                keysByAddress.Add(domain.Address, key);

                return true;
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        //-------------------------------------------------------------------
        public bool Remove(TKey key)
        {
            // The address to drop comes from the stored domain, so the reverse entry goes with the
            // key. An unknown key returns false and changes nothing.
            syncLock.EnterWriteLock();
            try
            {
                Domain domain;
                if (!domainsByKey.TryGetValue(key,
                    out domain))
                {
                    return false;
                }

                domainsByKey.Remove(key);
                keysByAddress.Remove(domain.Address);

                return true;
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        //-------------------------------------------------------------------
        public void Remove(Dictionary<TKey, Address> addressesByKey)
        {
            // Removes each listed key and each listed address separately, using the addresses
            // supplied rather than the stored domains. Missing entries are ignored.
            using (syncLock.Write())
            {
                foreach (KeyValuePair<TKey, Address> pair in addressesByKey)
                {
                    domainsByKey.Remove(pair.Key);
                    keysByAddress.Remove(pair.Value);
                }
            }
        }

        //-------------------------------------------------------------------
        public bool Contains(TKey key)
        {
            syncLock.EnterReadLock();
            try
            {
                return domainsByKey.ContainsKey(key);
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        //-------------------------------------------------------------------
        public Domain GetDomain(TKey key)
        {
            syncLock.EnterReadLock();
            try
            {
                Domain domain;
                // Returns null for an unknown key instead of throwing.
                return domainsByKey.TryGetValue(key,
                    out domain)
                           ? domain
                           : null;
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        //-------------------------------------------------------------------
        public Address GetAddress(TKey key)
        {
            syncLock.EnterReadLock();
            try
            {
                Domain domain;
                // An unknown key yields Address.FullyMasked, which Registry.Deregister treats as
                // not registered.
                return
                    domainsByKey.TryGetValue(key,
                        out domain)
                        ? domain.Address
                        : Address.FullyMasked;
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        //-------------------------------------------------------------------
        public TKey GetByAddress(Address address,
            out Int32 legNumber)
        {
            // Stays zero unless the component fallback below is used.
            legNumber = 0;

            TKey key;

            syncLock.EnterReadLock();
            try
            {
                switch (address.QualifiedTo)
                {
                    case Qualification.IO:
                        return keysByAddress.TryGetValue(address,
                            out key)
                               ? key
                               : default(TKey);

                    case Qualification.Component:
                        if (keysByAddress.TryGetValue(address,
                            out key))
                        {
                            return key;
                        }

                        // Reached only when the component address itself is not mapped. The leg is
                        // the component number minus one, so component 1 is leg 0, and it stays
                        // set even if the parent lookup then fails and null is returned.
                        legNumber = address.Component - 1;
                        Address parentAddress = address.CreateNester();
                        return
                            keysByAddress.TryGetValue(parentAddress,
                                out key)
                                ? key
                                : default(TKey);

                    // Any qualification other than IO or Component resolves to nothing.
                    default:
                        legNumber = 0;
                        return default(TKey);
                }
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        //-------------------------------------------------------------------
        public TKey GetByAddress(Address address,
            bool includeParent)
        {
            // Resolves addresses as the other overload does, without a leg number. With
            // includeParent false, a component address matches only exactly; this is how
            // Registry.DeregisterByAddress calls it.
            TKey key;
            using (syncLock.Read())
            {
                switch (address.QualifiedTo)
                {
                    case Qualification.IO:
                        return keysByAddress.TryGetValue(address,
                            out key)
                               ? key
                               : default(TKey);

                    case Qualification.Component:
                        if (keysByAddress.TryGetValue(address,
                            out key))
                        {
                            return key;
                        }

                        if (includeParent)
                        {
                            Address parentAddress = address.CreateNester();
                            return
                                keysByAddress.TryGetValue(parentAddress,
                                    out key)
                                    ? key
                                    : default(TKey);
                        }

                        return default(TKey);

                    default:
                        return default(TKey);
                }
            }
        }
    }
}
