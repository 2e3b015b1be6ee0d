namespace PRIRORA.IODevice.Snapshotting
{
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

    /// <summary>
    /// Snapshotting extensions for types in the IODevice namespace.
    /// </summary>
    public static class IoDeviceSnapshottingExtensions
    {
        /// <summary>
        /// Only these two I/O styles are captured and restored; both the taking and the applying of
        /// channel snapshots iterate this same list, so a style added here takes part in both.
        /// </summary>
        private static readonly RoutingAssignerArgs.IoStyle[] snapshottableIoStyles = new RoutingAssignerArgs.IoStyle[]
        {
            RoutingAssignerArgs.IoStyle.Input, RoutingAssignerArgs.IoStyle.Output,
        };

        /// <summary>
        /// Gets all parameters in a collection in which one or more settings are stored in a snapshot.
        /// </summary>
        /// <typeparam name="TParameterId">The type of identifier used for the parameter collection.</typeparam>
        /// <param name="enumeratedParametersCollection">The collection of device parameters.</param>
        /// <returns>
        /// An enumeration of objects describing all parameters in the collection.
        /// The enumeration may be empty if there are no parameters in the collection.
        /// </returns>
        public static IEnumerable<KeyValuePair<TParameterId, DeviceParameter>> GetSnapshottableParameters<TParameterId>(
            this EnumeratedParametersCollection<TParameterId> enumeratedParametersCollection)
                where TParameterId : struct
        {
            PriroraAssert.Assert(
                enumeratedParametersCollection != null,
                "enumeratedParametersCollection must not be null");

            // Null entries, read-only parameters and parameters not marked snapshottable are all
            // excluded, because a saved value could never be written back to them. The query runs
            // lazily, once each time it is enumerated.
            return from parameterInfo in enumeratedParametersCollection
                   where parameterInfo.Value != null &&
                       parameterInfo.Value.IsSnapshottable &&
                       !parameterInfo.Value.IsReadOnly
                   select parameterInfo;
        }

        /// <summary>
        /// Updates a snapshot lookup object with snapshots of the device I/O associated with a set of sub-hosts.
        /// These snapshots are typically stored in an application settings file, and are taken from
        /// a DeviceIOCollection object for a given sub-host in a wiring configuration.
        /// </summary>
        /// <typeparam name="TSubHostId">The identifier type for the sub-host.</typeparam>
        /// <param name="channelsSettings">The Lookup object to update.</param>
        /// <param name="deviceIoCollectionBySubHostId">
        /// A dictionary of DeviceIOCollection objects indexed by sub-host identifier.
        /// </param>
        public static void AddSnapshotsOfChannels<TSubHostId>(
            this Lookup<TSubHostId, ChannelsSnapshotLookup> channelsSettings,
            Dictionary<TSubHostId, DeviceIOCollection> deviceIoCollectionBySubHostId)
        {
            PriroraAssert.Assert(
                deviceIoCollectionBySubHostId != null,
                "deviceIoCollectionBySubHostId must not be null");

            foreach (var lineCollection in deviceIoCollectionBySubHostId)
            {
                // Each snapshottable I/O style is snapshotted on its own; styles that yield no
                // channel settings are dropped, so an empty style never creates an entry in the
                // lookup.
                var channelSnapshots = (from ioStyle in snapshottableIoStyles
                                        select new
                                        {
                                            ioStyle = ioStyle,
                                            settings =
                                                TakeSnapshotsOfChannels(lineCollection.Value, ioStyle),
                                        })
                    .Where(x => x.settings.Count > 0).ToDictionary(x => x.ioStyle, x => x.settings);

                // A sub-host whose styles all produced nothing is skipped entirely, leaving any
                // previously stored entry for that sub-host untouched rather than cleared.
                if (channelSnapshots.Count != 0)
                {
                    channelsSettings.Update(
                        lineCollection.Key,
                        lookup =>
                        {
                            foreach (var ioStyleSnapshotsPair in channelSnapshots)
                            {
                                lookup.Update(
                                    ioStyleSnapshotsPair.Key,
                                    indexedSnapshotLookup =>
                                    {
                                        foreach (var channel in ioStyleSnapshotsPair.Value)
                                        {
                                            indexedSnapshotLookup.Update(
                                                channel.Key,
                                                snapshot =>
                                                {
                                                    // Values are merged into the existing snapshot key
                                                    // by key: stored names not present in the new
                                                    // reading keep their earlier value, so settings
                                                    // saved before survive a partial reading.
                                                    foreach (var parameterNameValuePair in channel.Value)
                                                    {
                                                        snapshot.UpdateValue(
                                                            parameterNameValuePair.Key,
                                                            parameterNameValuePair.Value);
                                                    }
                                                });
                                        }
                                    });
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Returns channel settings for one I/O style, keyed by channel number; the result is
        /// empty, never null, when no channel has anything to store.
        /// </summary>
        private static Dictionary<ushort, Dictionary<object, object>> TakeSnapshotsOfChannels(
            DeviceIOCollection deviceIoCollection,
            RoutingAssignerArgs.IoStyle ioStyle)
        {
            PriroraAssert.Assert(deviceIoCollection != null, "deviceIoCollection must not be null");
            PriroraAssert.Assert(ioStyle != RoutingAssignerArgs.IoStyle.None, "ioStyle must not be IoStyle.None");

            // Channels whose snapshot is null or empty are left out. ToDictionary throws if two
            // snapshottable channels of the same style report the same Number.
            return (from channel in
                    deviceIoCollection.GetDeviceIO(ioStyle).OfType<ISnapshottable>().Select(
                         snapshottable =>
                         new
                         {
                             channelNumber = snapshottable.Number,
                             parameterSettings = snapshottable.TakeSnapshot(),
                         })
                   where channel.parameterSettings != null && channel.parameterSettings.Count != 0
                   select channel).ToDictionary(x => x.channelNumber, x => x.parameterSettings);
        }

        /// <summary>
        /// Takes a snapshot of values in a collection of device parameters made snapshottable.
        /// </summary>
        /// <typeparam name="TParameterId">
        /// The identifier type of parameters in the collection.
        /// </typeparam>
        /// <param name="enumeratedParametersCollection">
        /// The collection containing device parameters.
        /// </param>
        /// <returns>
        /// An object containing parameter values indexed by parameter key, suitable for serialization.
        /// </returns>
        public static Snapshot TakeSnapshotOfParameters<TParameterId>(
            this EnumeratedParametersCollection<TParameterId> enumeratedParametersCollection)
            where TParameterId : struct
        {
            PriroraAssert.Assert(
                enumeratedParametersCollection != null,
                "enumeratedParametersCollection must not be null");

            // Materialized once so that the emptiness check and the loop share one enumeration of
            // the collection.
            var snapshottableParameters = GetSnapshottableParameters(enumeratedParametersCollection).ToArray();

            if (snapshottableParameters.Length == 0)
            {
                // Returns null rather than an empty snapshot when no parameter is writable and
                // snapshottable, so callers must check for null before storing the result.
                return null;
            }

            var snapshot = new Snapshot();

            foreach (var parameterById in snapshottableParameters)
            {
                snapshot.UpdateValue(parameterById.Key, parameterById.Value.Value);
            }

            return snapshot;
        }

        /// <summary>
        /// Takes a snapshot of the state of a collection of device parameters.
        /// </summary>
        /// <typeparam name="TParameterId">
        /// The identifier type of parameters in the collection.
        /// </typeparam>
        /// <param name="enumeratedParametersCollection">
        /// The collection containing device parameters.
        /// </param>
        /// <returns>
        /// An object containing information about the snapshotted state of the parameters, suitable for serialization.
        /// </returns>
        public static Dictionary<object, object> TakeSnapshotOfParameterStates<TParameterId>(
            this EnumeratedParametersCollection<TParameterId> enumeratedParametersCollection)
            where TParameterId : struct
        {
            PriroraAssert.Assert(
                enumeratedParametersCollection != null,
                "enumeratedParametersCollection must not be null");

            // Keys and values are boxed to object so the result can be serialized without the
            // generic type; ToDictionary throws if the enumeration yields a duplicate id.
            var snapshot = GetSnapshottableParameters(enumeratedParametersCollection).ToDictionary(
                parameterById => (object)parameterById.Key,
                parameterById => (object)parameterById.Value.Value);

            // An empty result is turned into null, matching TakeSnapshotOfParameters.
            return snapshot.Count > 0 ? snapshot : null;
        }

        /// <summary>
        /// Applies settings to a device parameter collection.
        /// </summary>
        /// <typeparam name="TParameterId">The type of identifiers for the parameter collection.</typeparam>
        /// <param name="parametersById">The indexed collection of parameters to be snapshotted.</param>
        /// <param name="snapshot">A snapshot object containing parameter values indexed by identifier.</param>
        /// <returns>
        /// True if the snapshot was applied successfully;
        /// False if the application assessed that one or more snapshot settings
        /// did not correspond to the parameters in the collection.
        /// </returns>
        public static bool ApplySnapshot<TParameterId>(
            this IEnumerable<KeyValuePair<TParameterId, DeviceParameter>> parametersById,
            Snapshot snapshot)
            where TParameterId : struct
        {
            PriroraAssert.Assert(parametersById != null, "parametersById must not be null");
            PriroraAssert.Assert(snapshot != null, "snapshot must not be null");

            Type parameterIdType = typeof(TParameterId);

            // Keys are compared by exact runtime type, so a boxed key of another type, such as an
            // int or an enum of another kind, fails the whole snapshot here. Nothing is applied in
            // that case, which also keeps the cast to TParameterId in the join below from
            // throwing.
            if (snapshot.ValuesByKey.Any(parameterSetting => parameterSetting.Key.GetType() != parameterIdType))
            {
                PriroraAssert.Fail("One or more settings are invalid for the target collection of parameters");
                return false;
            }

            // The join keeps only ids present on both sides: parameters with no saved value keep
            // their current value, and saved values whose id matches no parameter are silently
            // skipped. A parameter that appears twice in the input receives the value twice.
            foreach (var parameterAndValue in from parameterById in parametersById
                                              join parameterSetting in snapshot.ValuesByKey on
                                                  parameterById.Key equals (TParameterId)parameterSetting.Key
                                              select new
                                              {
                                                  param = parameterById.Value,
                                                  value = parameterSetting.Value,
                                              })
            {
                // Only a request is made here, so the return value of true means the matching
                // values were requested, not that the device accepted them.
                parameterAndValue.param.RequestSetValue(parameterAndValue.value);
            }

            return true;
        }

        /// <summary>
        /// Applies a snapshot to all channels on a device, indexed by sub-host identifier.
        /// This method effectively reverses the operation of the AddSnapshotsOfChannels
        /// extension method of Lookup.
        /// </summary>
        /// <typeparam name="TSubHostId">
        /// The type of identifier used to index wiring configuration sub-hosts within the device.
        /// </typeparam>
        /// <param name="getDeviceIoCollection">
        /// A function that returns a DeviceIOCollection actor for a given sub-host.
        /// </param>
        /// <param name="channelRangeSnapshot">
        /// Channel setting snapshots previously taken of the channels of a device by the
        /// AddSnapshotsOfChannels extension method of Lookup, fetched from persistent storage.
        /// </param>
        public static void ApplySnapshotToChannels<TSubHostId>(
                Func<TSubHostId, DeviceIOCollection> getDeviceIoCollection,
                Lookup<TSubHostId, ChannelsSnapshotLookup> channelRangeSnapshot)
            where TSubHostId : struct
        {
            PriroraAssert.Assert(channelRangeSnapshot != null, "channelRangeSnapshot must not be null");
            PriroraAssert.Assert(getDeviceIoCollection != null, "getDeviceIoCollection must not be null");

            // Every value of the TSubHostId enum is visited, not only the ones present in the
            // stored snapshot; sub-hosts for which the function returns null are skipped.
            foreach (var deviceIoCollection in from subHostId in
                                                   EnumExtensions.GetEnumEntries<TSubHostId>()
                                               select new
                                               {
                                                   subHostId = subHostId,
                                                   deviceIoCollection = getDeviceIoCollection(subHostId),
                                               }
                                                   into subHostCollection
                                               where subHostCollection.deviceIoCollection != null
                                               select subHostCollection)
            {
                channelRangeSnapshot.Access(
                    deviceIoCollection.subHostId,
                    indexedSnapshotLookupByIoStyle =>
                        {
                            // Styles with no snapshottable channels on the current device are
                            // skipped before the stored data is touched, so stored settings for
                            // those styles are left alone.
                            foreach (var snapshottables in from ioStyle in snapshottableIoStyles
                                                           select new
                                                           {
                                                               ioStyle = ioStyle,
                                                               channels =
                                                                   deviceIoCollection.deviceIoCollection
                                                                   .GetDeviceIO(ioStyle)
                                                                   .OfType<ISnapshottable>().ToArray(),
                                                           }
                                                               into ioStyleChannels
                                                           where ioStyleChannels.channels.Length != 0
                                                           select ioStyleChannels)
                            {
                                indexedSnapshotLookupByIoStyle.Access(
                                    snapshottables.ioStyle,
                                    indexedSnapshotLookup =>
                                        {
                                            foreach (var snapshottable in snapshottables.channels)
                                            {
                                                // Channels are matched by their number only, so a
                                                // saved setting follows the channel number even if
                                                // the channel's identity behind that number has
                                                // changed.
                                                indexedSnapshotLookup.Access(
                                                    snapshottable.Number,
                                                    snapshot => snapshottable.ApplySnapshot(snapshot));
                                            }
                                        });
                            }
                        });
            }
        }
    }
}
