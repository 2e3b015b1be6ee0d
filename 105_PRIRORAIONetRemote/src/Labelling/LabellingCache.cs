/*
 * Mirrors the server's label associations as a dictionary from Address to a ushort label id,
 * loaded in full from GetLabelAssociations and kept current by registration, change and
 * deregistration callbacks. A ReaderWriterLockSlim guards the dictionary: TryGetLabelId reads
 * under the read lock, while loading, invalidation and every callback write under the write lock.
 * Callbacks that alter the dictionary raise LabelAssociationChanged or
 * LabelAssociationDeregistered after the lock is released, with a null sender.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using PRIRORA.IONet.Labelling;
using PRIRORA.RemotingFramework;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Remote.Labelling
{
    public sealed class LabellingCache : ServerDataCache<INetQueryService>
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("LabellingCache", SourceLevels.Verbose);

        public LabellingCache(
            IAccessesService<INetQueryService> netQueryServiceAccessor,
            NetQueryServiceCallback netQueryServiceCallback)
            : base(netQueryServiceAccessor, netQueryServiceCallback)
        {
            PriroraAssert.Assert(netQueryServiceAccessor != null);
            PriroraAssert.Assert(netQueryServiceCallback != null);

            netQueryServiceCallback.LabelAssociationRegistered += HandleLabelAssociationRegistered;
            netQueryServiceCallback.LabelAssociationChanged += HandleLabelAssociationChanged;
            netQueryServiceCallback.LabelAssociationDeregistered += HandleLabelAssociationDeregistered;
            // Runs after the handlers are attached; its Clear discards anything a callback added
            // before the load took the write lock.
            SyncCacheWithService();
        }

        public bool TryGetLabelId(Address address, out ushort tslUmdId)
        {
            // An unknown address gives false with tslUmdId set to 0.
            using (labelsLock.Read())
                return labelIds.TryGetValue(address, out tslUmdId);
        }

        public event EventHandler<LabelAssociationEventArgs> LabelAssociationChanged;

        private void OnLabelAssociationChanged(LabelAssociation labelAssociation)
        {
            // Copying the delegate first means a handler removed on another thread can't leave a
            // null to invoke.
            var eventHandler = LabelAssociationChanged;
            if (eventHandler != null)
                eventHandler(null, new LabelAssociationEventArgs(labelAssociation));
        }

        public event EventHandler<LabelAssociationEventArgs> LabelAssociationDeregistered;

        private void OnLabelAssociationDeregistered(LabelAssociation labelAssociation)
        {
            var eventHandler = LabelAssociationDeregistered;
            if (eventHandler != null)
                eventHandler(null, new LabelAssociationEventArgs(labelAssociation));
        }

        protected override sealed void SyncCacheWithService()
        {
            // The write lock is held across the remote call, so readers wait until the full set is
            // loaded.
            using (labelsLock.Write())
            {
                labelIds.Clear();
                LabelAssociation[] associations = ServiceAccessor.AccessService(queryInterface => queryInterface.GetLabelAssociations());
                if (associations != null && associations.Length > 0)
                {
                    // AddAssociation uses Dictionary.Add, so an address appearing twice in the
                    // returned array throws.
                    associations.ForEach(AddAssociation);
                }
            }
        }

        protected override void InvalidateCachedData()
        {
            try
            {
                using (labelsLock.Write())
                {
                    labelIds.Clear();
                }
            }
            finally
            {
                // In finally so the base invalidation runs even if clearing throws.
                base.InvalidateCachedData();
            }
        }

        private void HandleLabelAssociationRegistered(object sender, RegistrationEventArgs<LabelAssociation> e)
        {
            if (e == null)
                return;

            using (labelsLock.Write())
            {
                // A duplicate registration is logged and dropped; the stored label id stays and no
                // event is raised.
                if (labelIds.ContainsKey(e.Item.Address))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                                           "Attempted to register existing address {0}.",
                                           e.Item.Address);
                    return;
                }
                labelIds.Add(e.Item.Address, e.Item.LabelId);
            }
            // Registration is reported through LabelAssociationChanged; there is no separate
            // registered event.
            OnLabelAssociationChanged(e.Item);
            traceSource.TraceEvent(TraceEventType.Verbose, 0,
                                   "Registered LabelAssociation");
        }

        private void HandleLabelAssociationChanged(object sender, RegistrationEventArgs<LabelAssociation> e)
        {
            if (e == null)
                return;

            using (labelsLock.Write())
            {
                // Unknown addresses and unchanged ids return early, so the event fires only on a
                // real change: 5 to 5 raises nothing, 5 to 7 raises once.
                if (!labelIds.ContainsKey(e.Item.Address))
                    return;

                if (labelIds[e.Item.Address] == e.Item.LabelId)
                    return;

                labelIds[e.Item.Address] = e.Item.LabelId;
            }
            OnLabelAssociationChanged(e.Item);
            traceSource.TraceEvent(TraceEventType.Verbose, 0,
                                   "Changed LabelAssociation");
        }

        private void HandleLabelAssociationDeregistered(object sender, RegistrationEventArgs<Address> e)
        {
            // A fully masked address is ignored without tracing.
            if (e.Item == Address.FullyMasked)
                return;

            using (labelsLock.Write())
            {
                if (!labelIds.Remove(e.Item))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                                           string.Format(
                                               "Attempting to de-register association with address {0} that doesn't exist.",
                                               e.Item));
                    return;
                }
            }
            // The removed label id isn't kept, so the event carries the address with label id 0.
            OnLabelAssociationDeregistered(new LabelAssociation(e.Item, 0));
            traceSource.TraceEvent(TraceEventType.Verbose, 0,
                                   "De-registered LabelAssociation");
        }

        private void AddAssociation(LabelAssociation labelAssociation)
        {
            labelIds.Add(labelAssociation.Address, labelAssociation.LabelId);
        }

        /// <summary>
        /// Guards labelIds for every read and write in this class.
        /// </summary>
        private readonly ReaderWriterLockSlim labelsLock = new ReaderWriterLockSlim();

        private readonly Dictionary<Address, ushort> labelIds = new Dictionary<Address, ushort>();
    }
}
