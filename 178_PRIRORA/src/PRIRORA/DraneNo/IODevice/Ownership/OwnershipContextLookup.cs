using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    /// <summary>
    /// Stores a mapping between ownership contexts and the addresses in their domains.
    /// </summary>
    [Export(typeof(DeviceComponentBuilder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ILooksUpOwnershipContext))]
    public sealed class OwnershipContextLookup : DeviceComponentBuilder, ILooksUpOwnershipContext
    {
        #region Instance variables

        /// <summary>
        /// Maps each domain address to its context; several addresses can point to the same
        /// context.
        /// </summary>
        readonly Dictionary<Address, IOwnershipContext> ownershipContexts = new Dictionary<Address, IOwnershipContext>();
        #endregion
        #region Constructors
        #endregion

        #region Methods

        /// <summary>
        /// Gets the <see cref="IOwnershipContext"/> associated with the subject address.
        /// </summary>
        /// <param name="address">The subject <see cref="Address"/>.</param>
        /// <returns>The <see cref="IOwnershipContext"/> associated with the subject address.</returns>
        public IOwnershipContext? GetOwnershipContext(Address address)
        {
            // Lookups share the lock with device add and remove, which run on other threads.
            lock (ownershipContexts)
            {
                return ownershipContexts.TryGetValueOrDefault(address);
            }
        }


        void UpdatePossibleOwnershipContext(DanteDeviceDriver device)
        {
            lock (ownershipContexts)
            {
                foreach (var context in device.ChannelOwnershipContexts().WhereNotNull())
                {
                    foreach (var address in context.SubjectDomains.Select(d => d.Address))
                    {
                        // The indexer overwrites, so a re-integrated device replaces its earlier
                        // context instead of throwing on a duplicate key.
                        ownershipContexts[address] = context;
                    }
                }
            }
        }

        private void DeviceRemoved(DanteDeviceDriver device)
        {
            var address = ((Domain)device.NetHost).Address;

            lock (ownershipContexts)
            {
                // Removes every known address nested in the device's address, which covers its
                // channel domains; ToArray lets the dictionary change during the loop.
                foreach (var knownAddress in ownershipContexts.Keys.Where(address.EqualsOrNests).ToArray())
                {
                    ownershipContexts.Remove(knownAddress);
                }
            }
        }

        #endregion
        #region DeviceComponentBuilder
        /// <summary>
        /// Overrides the behaviour of base when a device is added.
        /// </summary>
        /// <param name="danteDeviceDriver">The subject <see cref="DanteDeviceDriver"/> that was added.</param>
        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // Base handling runs first, so the device's channel contexts exist before they are
            // read.
            base.HandleDeviceIntegrated(danteDeviceDriver);
            UpdatePossibleOwnershipContext(danteDeviceDriver);
        }

        /// <summary>
        /// Overrides the behaviour of base when a device is removed.
        /// </summary>
        /// <param name="danteDeviceDriver">The subject <see cref="DanteDeviceDriver"/> that was removed.</param>
        protected override void HandleDeviceRemoved(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceRemoved(danteDeviceDriver);
            DeviceRemoved(danteDeviceDriver);
        }

        #endregion
    }
}
