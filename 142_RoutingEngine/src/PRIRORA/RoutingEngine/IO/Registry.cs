/*
 * Keeps a lock-guarded two-way mapping between routables and their domains, held in a
 * RoutableDomainMap, and reports changes through events. Single and batched registration both
 * raise one ItemsRegistered event that lists each routable added, with its domain address. Removal
 * happens through Deregister, or when the DomainsManager announces a domain is about to go. Both
 * paths raise DeregisteringItem before the map entry is removed and ItemDeregistered after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoutingEngine;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.IO
{
    public sealed class Registry<TRoutable>
        where TRoutable : class,
        IRoutable
    {
        private readonly DomainsManager domainsManager;

        private readonly RoutableDomainMap<TRoutable> map =
            new RoutableDomainMap<TRoutable>();

        public Registry(DomainsManager domainsManager)
        {
            PriroraAssert.Assert(domainsManager != null);

            this.domainsManager = domainsManager;
            // With this subscription, a domain deregistered through the manager also removes its
            // routable here, through DeregisterByAddress.
            domainsManager.DomainToBeDeregistered += OnDomainToBeDeregistered;
        }

        public DomainsManager DomainsManager => domainsManager;

        public TRoutable[] AllRoutables => map.Keys;

        public event EventHandler<RegistrationEventArgs<AddressedRoutables<TRoutable>>> ItemsRegistered;

        public event EventHandler<RegistrationEventArgs<AddressedRoutable<TRoutable>>> DeregisteringItem;

        public event EventHandler<RegistrationEventArgs<AddressedRoutable<TRoutable>>> ItemDeregistered;

        /// <summary>
        /// A routable or address that is already mapped makes map.Add throw ArgumentException, and
        /// no event is raised. On success, listeners get a one-element batch, so they can treat
        /// single and bulk registration alike.
        /// </summary>
        public bool Register(TRoutable routable, Domain domain)
        {
            if (!map.Add(routable,
                domain))
            {
                return false;
            }

            AddressedRoutable<TRoutable> addressed = new AddressedRoutable<TRoutable>(routable, domain.Address);
            AddressedRoutables<TRoutable> all = new AddressedRoutables<TRoutable>(new[] {addressed});

            ItemsRegistered?.Invoke(this,
                new RegistrationEventArgs<AddressedRoutables<TRoutable>>(all));

            return true;
        }

        public void RegisterRange<TDomain>(Dictionary<TRoutable, TDomain> domainsByRoutable)
            where TDomain : Domain
        {
            // Pairs are added as the Where filter enumerates them, and ToArray forces the whole
            // pass, so each pair is in the map before the event fires. A duplicate throws partway
            // through; pairs added before it stay registered, and no event is raised for them.
            AddressedRoutable<TRoutable>[] addressed = domainsByRoutable.Where(TryAdd<TDomain>)
                .Select(pair => new AddressedRoutable<TRoutable>(pair.Key, pair.Value.Address))
                .ToArray();
            if (addressed.Length == 0) { return; }

            AddressedRoutables<TRoutable> all = new AddressedRoutables<TRoutable>(addressed);

            ItemsRegistered?.Invoke(this,
                new RegistrationEventArgs<AddressedRoutables<TRoutable>>(all));
        }

        public bool Deregister(TRoutable routable)
        {
            Address address = map.GetAddress(routable);
            // An unregistered routable comes back as Address.FullyMasked, which this check treats
            // as not registered.
            if (address.IsFullyMasked)
            {
                return false;
            }

            RegistrationEventArgs<AddressedRoutable<TRoutable>> args =
                new RegistrationEventArgs<AddressedRoutable<TRoutable>>(new AddressedRoutable<TRoutable>(routable, address));

            // Raised while the routable is still in the map, so handlers can still look it up; the
            // same args object then goes to ItemDeregistered.
            DeregisteringItem?.Invoke(this,
                args);

            // If it has already been deregistered, don't raise the deregistered event
            if (!map.Remove(routable))
            {
                return false;
            }

            ItemDeregistered?.Invoke(this,
                args);

            return true;
        }

        private void DeregisterByAddress(Address address)
        {
            // With includeParent false, only an exact address match is found, so a component
            // address never removes the routable at its parent address. Unlike Deregister,
            // ItemDeregistered is raised whether or not Remove found the entry.
            TRoutable routable = map.GetByAddress(address,
                false);
            if (routable == null)
            {
                return;
            }

            RegistrationEventArgs<AddressedRoutable<TRoutable>> args =
                new RegistrationEventArgs<AddressedRoutable<TRoutable>>(new AddressedRoutable<TRoutable>(routable, address));

            DeregisteringItem?.Invoke(this,
                args);
            map.Remove(routable);
            ItemDeregistered?.Invoke(this,
                args);
        }

        public bool IsRegistered(TRoutable routable) => map.Contains(routable);

        public Domain GetDomain(TRoutable routable)
        {
            PriroraAssert.Assert(routable != null);

            return map.GetDomain(routable);
        }

        public Address GetAddress(TRoutable routable)
        {
            PriroraAssert.Assert(routable != null);

            return map.GetAddress(routable);
        }

        /// <summary>
        /// For a component address with no entry of its own, this falls back to the parent's
        /// routable and sets legNumber to the component number minus one; component 3 gives leg 2.
        /// </summary>
        public TRoutable GetByAddress(Address address,
            out Int32 legNumber) => map.GetByAddress(address,
            out legNumber);

        public TRoutable GetByAddress(Address address) => map.GetByAddress(address,
            true);

        private void OnDomainToBeDeregistered(Object sender,
            RegistrationEventArgs<Address> e)
        {
            DeregisterByAddress(e.Item);
        }

        private Boolean TryAdd<TDomain>(KeyValuePair<TRoutable, TDomain> pair)
            where TDomain : Domain => map.Add(pair.Key,
            pair.Value);
    }
}
