using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Device
{
    /// <summary>
    /// Implements all the functionality required to wire up and run a device.
    /// The primary task of the device is to monitor and control the device components contained within it.
    /// </summary>
    internal sealed class ComponentLookup : TraceEmitter, ILooksUpComponents
    {
        /// <summary>
        /// The persistence file passed to each component when it is joined. This is set to null in <see cref="ResolveForm"/>.
        /// </summary>
        [CanBeNull]
        private XmlFileTablePluginEventArgs persistenceFile;

        /// <summary>
        /// The Device Contract negotiations token. This is unregistered, and set to null, in <see cref="ResolveForm"/>.
        /// </summary>
        [CanBeNull]
        private INegotiatesCommsContract contractToken;

        /// <summary>
        /// The components contained within this device keyed by their ID.
        /// Always access this collection with a lock on it.
        /// Items are added to the collection in <see cref="JoinFunction"/>.
        /// Items are disposed and removed in <see cref="ResolveForm"/>.
        /// </summary>
        [NotNull]
        private readonly Dictionary<ComponentId, PriroraConMonDeviceComponent> componentsById = new Dictionary<ComponentId, PriroraConMonDeviceComponent>();

        /// <summary>
        /// The agreed Device Contract version, or null if no agreement has been reached.
        /// </summary>
        [CanBeNull]
        private Version? validatedDeviceContractVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentLookup"/> class.
        /// </summary>
        /// <param name="persistenceFile">The persistence file passed to each component when it is joined.</param>
        /// <param name="contractToken">The Device Contract negotiations token.</param>
        public ComponentLookup([NotNull] XmlFileTablePluginEventArgs persistenceFile, [NotNull] INegotiatesCommsContract contractToken) 
        {
            // Both references are stored and then used with the null-forgiving operator until
            // ResolveForm clears them, so they must be non-null on entry.
            PriroraAssert.Assert(persistenceFile != null);
            PriroraAssert.Assert(contractToken != null);

            this.persistenceFile = persistenceFile;
            this.contractToken = contractToken;

            // We are dependent on the DCA tokens contents being right before allowing dependents to operate.
            this.contractToken.AgreementStatusChanged += OnAgreementStatusChanged;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is composed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is composed; otherwise, <c>false</c>.
        /// </value>
        public bool IsComposed
        {
            get
            {
                lock (componentsById)
                {
                    // Composition is inferred from the dictionary being non-empty, so joining an
                    // empty dictionary leaves the device uncomposed and JoinFunction may be called
                    // again.
                    return componentsById.Count != 0;
                }
            }
        }

        /// <summary>
        /// Gets a copy of the dictionary of components managed by this device keyed by their ID.
        /// </summary>
        /// <returns>The dictionary of components managed by this device keyed by their ID.</returns>
        [NotNull]
        public Dictionary<ComponentId, PriroraConMonDeviceComponent> ComponentsById
        {
            get
            {
                lock (componentsById)
                {
                    // A copy is returned so callers can enumerate it without holding the lock and
                    // without seeing components removed by DisposeComponents.
                    return new Dictionary<ComponentId, PriroraConMonDeviceComponent>(componentsById);
                }
            }
        }

        /// <summary>
        /// Gets the agreed Device Contract version.
        /// </summary>
        /// <value>
        /// The agreed Device Contract version, or null if no agreement has been reached.
        /// </value>
        [CanBeNull]
        public Version? ValidatedDeviceContractVersion
        {
            get
            {
                return validatedDeviceContractVersion;
            }

            private set
            {
                validatedDeviceContractVersion = value;
            }
        }

        /// <summary>
        /// Gets the component with the specified <paramref name="componentId" />.
        /// </summary>
        /// <param name="componentId">The component ID.</param>
        /// <returns>The component with the specified <paramref name="componentId" />, or null if it does not exist.</returns>
        [CanBeNull]
        public PriroraConMonDeviceComponent GetComponent(ComponentId componentId)
        {
            lock (componentsById)
            {
                // Returns null for an unknown ID, which ClearMethod relies on to skip states for
                // components this device does not hold.
                return DictionaryHelperFunctions.TryGetValueOrDefault(componentsById, componentId, null);
            }
        }

        /// <summary>
        /// Composes this device from the specified components.
        /// </summary>
        /// <param name="components">The components, keyed by their ID. May not contain any null items.</param>
        /// <remarks>
        /// Each component is joined with the persistence file, after which the contractual validity of all components is updated.
        /// </remarks>
        public void JoinFunction([NotNull] Dictionary<ComponentId, PriroraConMonDeviceComponent> components)
        {
            PriroraAssert.Assert(components != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(components, s => s.Value != null));

            // This check runs outside the lock, so two concurrent first calls can both pass it;
            // the lock below only serialises their writes.
            if (IsComposed)
            {
                throw new InvalidOperationException("Composition has already taken place.");
            }

            lock (componentsById)
            {
                foreach (KeyValuePair<ComponentId, PriroraConMonDeviceComponent> pair in components)
                {
                    PriroraConMonDeviceComponent component = pair.Value;
                    // The indexer overwrites rather than throws, so a duplicate key keeps the last
                    // component.
                    componentsById[pair.Key] = component;

                    // persistenceFile is only null after ResolveForm, so joining after disposal is
                    // not supported.
                    component.Integrate(persistenceFile!);
                }

                // Validity is evaluated once everything is joined, so a contract already agreed
                // before composition still reaches every component.
                UpdateContractValidity();
            }
        }

        /// <summary>
        /// Tear down the PriroraConMonDeviceComponents handled by this device.
        /// </summary>
        private void DisposeComponents()
        {
            lock (componentsById)
            {
                foreach (PriroraConMonDeviceComponent component in componentsById.Values)
                {
                    // Components are disposed under the lock, so GetComponent and the other
                    // accessors block until teardown finishes and then see an empty collection.
                    component.Dispose();
                }

                componentsById.Clear();
            }
        }

        /// <summary>
        /// If the Device Contract has been agreed, records its version and sets <see cref="PriroraConMonDeviceComponent.IsContractuallyValid" /> on all our components to a value determined by their DCA support.
        /// </summary>
        private void UpdateContractValidity()
        {
            // While there is no agreement, both the recorded version and the components' current
            // validity are left unchanged rather than reset.
            if (contractToken!.AgreementStatus != AgreementStatus.Agreed)
            {
                return;
            }

            CommsContract contract = contractToken.Contract;
            PriroraAssert.Assert(contract != null);

            // The version is recorded before components are updated, so a reader may briefly see
            // the new version while validity flags still hold old values.
            ValidatedDeviceContractVersion = contract.DeviceContractVersion;

            lock (componentsById)
            {
                // Determine which components are valid with the new device contract version.
                foreach (var group in componentsById.Values.GroupBy(component =>
                {
                    // A null result means the component's supported range is unknown; a value
                    // means an explicit yes or no for this contract version.
                    var versionSupported = component.VersionedActionHistory.ResolveVersion(contract.DeviceContractVersion);

                    if (versionSupported == null)
                    {
                        // If we don't know what version the component is compatible up to, assume that it is (if not the individual component's control refresh  will be cluttered with errors).
                        return true;
                    }

                    return versionSupported.Value;
                }))
                {
                    // Grouping gives at most two groups, true and false, and every component in a
                    // group gets that group's flag.
                    var groupIsContractuallyValid = group.Key;

                    foreach (var component in group)
                    {
                        component.IsContractuallyValid = groupIsContractuallyValid;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the received parameter states to the components they belong to.
        /// </summary>
        /// <param name="arguments">The received parameter states.</param>
        /// <param name="force">If set to <c>true</c>, the state is applied regardless of whether it appears to have changed.</param>
        public void ClearMethod([NotNull] ParameterStateCollection[] arguments, bool force)
        {
            PriroraAssert.Assert(arguments != null);

            // Each entry pairs a component with its state, and the component is null when the ID
            // is unknown; such entries are kept in the list but skipped below.
            var components = ParameterStateExtensions.OrderForTree(arguments).Select(s => new KeyValuePair<PriroraConMonDeviceComponent, ParameterData>(GetComponent(s.Key), s.Value)).ToList();

            #region Disable activity checking from this thread

            // All target components are tagged with this thread before any state is applied, so
            // changes made by one component while applying its state are not treated as activity
            // from another component that has not been updated yet.
            var threadId = Thread.CurrentThread.ManagedThreadId;

            foreach (var component in components.Select(s => s.Key).WhereNotNull())
            {
                component.SetReceivedStateDependencyThread(threadId);
            }

            #endregion

            #region Apply the received state to each component

            foreach (var pair in components)
            {
                var component = pair.Key;

                if (component != null)
                {
                    component.ProcessReceivedState(pair.Value, force);
                }
            }

            #endregion

            // Reenable activity checking for all components, once every state has been applied.
            foreach (var component in components.Select(s => s.Key).WhereNotNull())
            {
                component.SetReceivedStateDependencyThread(null);
            }
        }

        /// <summary>
        /// Called when the state of agreement with the Device Contract against the remote device changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            UpdateContractValidity();
        }

        /// <summary>
        /// If <paramref name="disposing" /> is true, disposes the components, unregisters event watchers and releases references so that they can be garbage collected.
        /// </summary>
        /// <param name="disposing">
        ///   If set to <c>true</c>, release references to full type objects.
        /// </param>
        protected override void ResolveForm(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DisposeComponents();

                    persistenceFile = null;
                    // Unsubscribing before nulling the token stops a late AgreementStatusChanged
                    // event from dereferencing a null contractToken in UpdateContractValidity.
                    contractToken!.AgreementStatusChanged -= OnAgreementStatusChanged;
                    contractToken = null;
                }
            }
            finally
            {
                // Calling the base in finally means base cleanup runs even if component disposal
                // throws.
                base.ResolveForm(disposing);
            }
        }
    }
}
