using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteRouting.IO
{
    /// <summary>
    /// Local registry of <see cref="IDanteAudioSource"/> instances, enabling them to be looked-up by
    /// their <see cref="RoutingDevice" /> and <see cref="TxChannel" />.
    /// </summary>
    /// <remarks>
    /// Certain operations in add-ins may require direct, reliable access to specific
    /// <see cref="IDanteAudioSource"/> instances.  Although this class is a centralized location from
    /// which access may be gained, it is still inadvisable to store program state in any such
    /// <see cref="IDanteAudioSource"/> instances.  However, positive uses of this class are of the
    /// "configuration command" nature.  For example, this class allows an
    /// <see cref="PRIRORA.CmdInterp.Interp">I/O shell</see> command to fully configure a Dante user
    /// transmit channel (including subscription to it) by executing a single command within the
    /// I/O shell.
    /// </remarks>
    public sealed class AudioSourceLookup
    {
        /// <summary>
        /// Backing store for <see cref="Instance"/>.
        /// </summary>
        private static readonly Lazy<AudioSourceLookup> instanceSet = new Lazy<AudioSourceLookup>(() => new AudioSourceLookup());

        /// <summary>
        /// Backing store for <see cref="AudioSourceAvailable"/>.
        /// </summary>
        private EventHandler<PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>> audioSourceAvailable;

        /// <summary>
        /// Synchronizant for changes to the state of <see cref="audioSourceLookupDictionary" />.
        /// </summary>
        private readonly ReaderWriterLockSlim contents = new ReaderWriterLockSlim();

        /// <summary>
        /// State of this service; an index of <see cref="IDanteAudioSource"/> by their underlying
        /// <see cref="TxChannel"/>.
        /// </summary>
        /// <remarks>
        /// This variable is synchronized by <see cref="contents"/>.
        /// </remarks>
        private readonly Dictionary<TxChannel, IDanteAudioSource> audioSourceLookupDictionary = new Dictionary<TxChannel, IDanteAudioSource>();

        private AudioSourceLookup()
        {
            var ioRegistry = DanteIoRegistry.Instance;
            // Subscriptions are made once, in the singleton constructor, and never removed, so
            // this registry tracks every source registered after first access to Instance.
            ioRegistry.Sources.ItemsRegistered += OnSourceRegistered;
            ioRegistry.Sources.ItemDeregistered += OnSourceDeregistered;
        }

        /// <summary>
        /// Singleton accessor.
        /// </summary>
        public static AudioSourceLookup Instance = instanceSet.Value;

        /// <summary>
        /// Gets the <see cref="IDanteAudioSource" /> for the specified <see cref="TxChannel" />
        /// </summary>
        /// <param name="txChannel">
        /// Dante transmit channel for which to look-up the corresponding
        /// <see cref="DanteAudioSource" />.
        /// </param>
        /// <returns>
        /// The <see cref="DanteAudioSource" /> which corresponds to the specified
        /// <paramref name="txChannel" />; <see langword="null" /> if no such source is available.
        /// </returns>
        public IDanteAudioSource Lookup(TxChannel txChannel)
        {
            // A null key would make the dictionary lookup throw, so the precondition is asserted
            // before taking the read lock.
            PriroraAssert.Assert(txChannel != null, "txChannel != null");
            using (contents.Read())
            {
                // Absence is not an error; unregistered or already removed channels yield null.
                return audioSourceLookupDictionary.TryGetValueOrDefault(txChannel, null);
            }
        }

        /// <summary>
        /// Gets the <see cref="IDanteAudioSource" /> having the specified parameters.
        /// </summary>
        /// <param name="txDeviceName">Name of the source's Dante transmit device.</param>
        /// <param name="txChannelName">Name of the source's Dante transmit channel.</param>
        /// <returns>
        /// The <see cref="DanteAudioSource" /> which corresponds to the specified parameters;
        /// <see langword="null" /> if no such source is available.
        /// </returns>
        public IDanteAudioSource Lookup(string txDeviceName, string txChannelName)
        {
            // Device names are matched exactly against the provisional name, and the first match
            // wins if several devices share it.
            var routingDevice = RoutingDevice.GetAllRoutingDevices().FirstOrDefault(_ => _.Names.ProvisionalName == txDeviceName);
            if (routingDevice == null)
            {
                return null;
            }

            // Either a channel name or a channel label is accepted; an unknown one yields null
            // rather than an exception.
            var txChannel = routingDevice.DeviceTxChannels.GetChannelByNameOrLabel(txChannelName);
            return txChannel == null ? null : Lookup(txChannel);
        }

        /// <summary>
        /// Handles a new source being registered.
        /// </summary>
        /// <param name="danteAudioSource">The source being registered.</param>
        private void HandleSourceRegistration(IDanteAudioSource danteAudioSource)
        {
            PriroraAssert.Assert(danteAudioSource != null, "danteAudioSource != null");
            using (contents.Write())
            {
                var txChannel = danteAudioSource.TxChannel;
                // Each TxChannel may be registered only once; a second registration of the same
                // channel throws and leaves the first entry in place.
                if (audioSourceLookupDictionary.ContainsKey(txChannel))
                {
                    throw new InvalidOperationException("AudioSourceLookup already has a record of Dante audio source " + danteAudioSource);
                }
                audioSourceLookupDictionary[txChannel] = danteAudioSource;
            }

            // The event is raised after the write lock is released, so handlers may call Lookup
            // without deadlocking on the lock.
            OnAudioSourceRegistered(new PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>(danteAudioSource));
        }

        /// <summary>
        /// Handles a source being removed.
        /// </summary>
        /// <param name="danteAudioSource">The source being removed.</param>
        private void HandleSourceRemoval(IDanteAudioSource danteAudioSource)
        {
            PriroraAssert.Assert(danteAudioSource != null, "danteAudioSource != null");
            using (contents.Write())
            {
                var txChannel = danteAudioSource.TxChannel;
                // Removal needs the TxChannel as the key; a source without one is rejected rather
                // than silently ignored.
                if (txChannel == null)
                {
                    throw new ArgumentException("Dante audio source has no TxChannel attached", "danteAudioSource");
                }
                // Removing a channel that was never recorded is a no-op.
                audioSourceLookupDictionary.Remove(txChannel);
            }
        }

        /// <inheritdoc />
        public event EventHandler<PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>> AudioSourceAvailable
        {
            add
            {
                EventHandler<PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>> priorValue = audioSourceAvailable, changedValue, desiredValue;
                // Lock-free subscription: the combined delegate is published only if no other
                // thread changed the field meanwhile, otherwise the loop retries with the newer
                // value.
                do
                {
                    changedValue = priorValue;
                    desiredValue = (EventHandler<PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>>)Delegate.Combine(changedValue, value);
                    priorValue = Interlocked.CompareExchange(ref audioSourceAvailable, desiredValue, changedValue);
                } while (priorValue != changedValue);
            }
            remove
            {
                EventHandler<PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>> priorValue = audioSourceAvailable, changedValue, desiredValue;
                // Same compare-and-swap retry as in add; removing a handler that was never added
                // leaves the list unchanged.
                do
                {
                    changedValue = priorValue;
                    desiredValue = (EventHandler<PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>>)Delegate.Remove(changedValue, value);
                    priorValue = Interlocked.CompareExchange(ref audioSourceAvailable, desiredValue, changedValue);
                } while (priorValue != changedValue);
            }
        }

        private void OnAudioSourceRegistered(PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource> registrationEventArgs)
        {
            // The delegate is copied to a local so a concurrent unsubscribe cannot null it between
            // the check and the call.
            EventHandler<PRIRORA.IONet.RegistrationEventArgs<IDanteAudioSource>> ev = audioSourceAvailable;
            ev?.Invoke(this, registrationEventArgs);
        }

        private void OnSourceRegistered(object sender, PRIRORA.IONet.RegistrationEventArgs<PRIRORA.RoutingEngine.IO.AddressedRoutables<IDanteAudioSource>> e)
        {
            // One registration notice can carry several addressed sources; each is recorded and
            // announced separately, and a duplicate among them throws partway through.
            foreach (var source in e.Item.All)
            {
                HandleSourceRegistration(source.Routable);
            }
        }

        private void OnSourceDeregistered(object sender, PRIRORA.IONet.RegistrationEventArgs<PRIRORA.RoutingEngine.IO.AddressedRoutable<IDanteAudioSource>> e)
        {
            HandleSourceRemoval(e.Item.Routable);
        }
    }
}
