/*
 * Attaches, detaches and refreshes parameter mappings between a local controller address and a
 * controllable address, one domain at a time. Each call finds the controllable's domains and the
 * controller's provider or mappers through a static lookup shared by every instance. Attach and
 * Detach also keep a static registry of controller–controllable pairs, and raise an event when a
 * controllable gains its first or loses its last local controller. For each domain, a
 * DomainParametersMapper is created, used and disposed straight away.
 */
using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.IONet.Permissions;

namespace PRIRORA.ConsoleIO.Control {
    public enum ParameterControlResult {
        Ok,
        UnknownAddress,
        AttachFailed,
        DetachFailed,        
        RefreshFailed,
    }

    public sealed class ParameterControlManager : IReportsLocalControllerAttachment {
        private static readonly DspAudioParameterControllersLookup ParameterControllersLookup =
            new DspAudioParameterControllersLookup();

        /// <summary>
        /// Static, so registration counts are shared by all manager instances.
        /// </summary>
        private static readonly ControlRegistry ControlRegistry = new ControlRegistry();

        public ParameterControlManager() {
            // Overwrites a static slot, so the most recently constructed manager is the one
            // reported there.
            ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment = this;
        }

        #region IReportsLocalControllerAttachment Members

        /// <summary>
        /// Order matters. A controllable with no domains returns Ok before any lookup or
        /// registration, and an unknown controller returns UnknownAddress before registration.
        /// Otherwise the pair is registered and the first-controller event fires before mapping is
        /// tried. Both stay in place even when AttachFailed is returned.
        /// </summary>
        public ParameterControlResult Attach(Address addressOfController, AuthenticatedAddress addressOfControllable) {
            var attachContext = new AttachContext();
            attachContext.AuthenticatedAddress = addressOfControllable;

            Domain[] controllableDomains =
                ControllableDomainsLookup.GetControllableDomains(attachContext.AuthenticatedAddress.Address).ToArray();
            if (controllableDomains.Length == 0) {
                return ParameterControlResult.Ok;
            }

            // The index is written through out straight into the context field, so
            // FailsToMapParameters can read it later.
            attachContext.ParameterController = ParameterControllersLookup.GetParameterControlProvider(addressOfController,
                                                                                            out attachContext.ControllerIndex);
            if (attachContext.ParameterController == null) {
                return ParameterControlResult.UnknownAddress;
            }

            bool firstController;
            ControlRegistry.RegisterControl(addressOfController,
                                            attachContext.AuthenticatedAddress.Address,
                                            out firstController);
            if (firstController) {
                OnAttachingFirstLocalController(new IdEventArgs<Address>(attachContext.AuthenticatedAddress.Address));
            }

            // Any stops at the first failing domain. For example, with domains A, B and C and a
            // failure in B, C is never mapped and AttachFailed is returned.
            return controllableDomains.Any(attachContext.FailsToMapParameters)
                       ? ParameterControlResult.AttachFailed
                       : ParameterControlResult.Ok;
        }

        /// <summary>
        /// Mirrors Attach. It unmaps in every domain, then deregisters and raises the
        /// last-controller event after the unmapping. Once the controller is known, it returns Ok.
        /// </summary>
        public ParameterControlResult Detach(Address addressOfController, AuthenticatedAddress addressOfControllable) {
            Domain[] controllableDomains = ControllableDomainsLookup.GetControllableDomains(addressOfControllable.Address).ToArray();

            if (controllableDomains.Length == 0) {
                return ParameterControlResult.Ok;
            }

            int controllerIndex;
            IProvidesParameterControl parameterController = ParameterControllersLookup.GetParameterControlProvider(
                addressOfController, out controllerIndex);

            if (parameterController == null) {
                return ParameterControlResult.UnknownAddress;
            }

            foreach (Domain controllableDomain in controllableDomains) {
                using (var domainParametersMapper = new DomainParametersMapper(controllableDomain)) {
                    domainParametersMapper.UnmapParameters(parameterController, controllerIndex, addressOfControllable);
                }
            }

            bool lastController;
            ControlRegistry.DeregisterControl(addressOfController, addressOfControllable.Address, out lastController);
            if (lastController) {
                OnDetachingLastLocalController(new IdEventArgs<Address>(addressOfControllable.Address));
            }
            return ParameterControlResult.Ok;
        }

        /// <summary>
        /// Works from the controller's existing mappers rather than its provider, and touches
        /// neither the registry nor the events.
        /// </summary>
        public ParameterControlResult Refresh(Address addressOfController, AuthenticatedAddress addressOfControllable) {
            var refreshContext = new RefreshContext();
            refreshContext.AuthenticatedAddress = addressOfControllable;

            if (!ParameterControllersLookup.GetMonitorsAndControllers(addressOfController,
                                                                                   out refreshContext.ParameterMappers)) {
                return ParameterControlResult.UnknownAddress;
            }

            // Null or empty mappers skip the domain lookup and give Ok. Having no domains also
            // gives Ok, because Any is false on an empty sequence. Otherwise refreshing stops at
            // the first failing domain and returns RefreshFailed.
            if (refreshContext.ParameterMappers != null &&
                refreshContext.ParameterMappers.Length != 0 &&
                ControllableDomainsLookup.GetControllableDomains(refreshContext.AuthenticatedAddress.Address)
                                         .Any(refreshContext.FailsToRefreshMappings)) {
                return ParameterControlResult.RefreshFailed;
            }

            return ParameterControlResult.Ok;
        }

        #endregion

        #region Local Controller Attach/Detach Events

        public event EventHandler<IdEventArgs<Address>> AttachingFirstLocalController;

        private void OnAttachingFirstLocalController(IdEventArgs<Address> eventArgs) {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // make it null.
            var handler = AttachingFirstLocalController;
            if (handler != null) {
                handler(this, eventArgs);
            }
        }

        public event EventHandler<IdEventArgs<Address>> DetachingLastLocalController;

        private void OnDetachingLastLocalController(IdEventArgs<Address> eventArgs) {
            var handler = DetachingLastLocalController;
            if (handler != null) {
                handler(this, eventArgs);
            }
        }

        #endregion

        /// <summary>
        /// Carries the per-call state so FailsToMapParameters can be passed straight to Any as a
        /// one-argument predicate.
        /// </summary>
        private sealed class AttachContext {
            public IProvidesParameterControl ParameterController;
            public int ControllerIndex;
            public AuthenticatedAddress AuthenticatedAddress;

            internal bool FailsToMapParameters(Domain controllableDomain) {
                using (var domainParametersMapper = new DomainParametersMapper(controllableDomain)) {
                    return !domainParametersMapper.MapParameters(ParameterController,
                                                                 ControllerIndex,
                                                                 AuthenticatedAddress);
                }
            }
        }
        
        /// <summary>
        /// Same role as AttachContext for Refresh, but it holds the controller's mappers instead of
        /// a provider and an index.
        /// </summary>
        private sealed class RefreshContext {
            public IMapsToParameter[] ParameterMappers;
            public AuthenticatedAddress AuthenticatedAddress;

            internal bool FailsToRefreshMappings(Domain controllableDomain) {
                using (var domainParametersMapper = new DomainParametersMapper(controllableDomain)) {
                    return
                        !domainParametersMapper.RefreshParameterMappings(ParameterMappers,
                                                                         AuthenticatedAddress);
                }
            }
        }
    }
}
