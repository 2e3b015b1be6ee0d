/*
 * Turns one channel's enumerated parameter collection into PriroraConMonDeviceParameter objects,
 * one for each distinct ParameterId. Two static tables, built once per enum type, map each enum
 * entry to its ParameterIdAttribute and to its versioned action history.
 * BuildPriroraConMonDeviceParameters joins the entries against these tables and groups them by
 * ParameterId. It then stamps each group with a ComponentId built from the channel number and the
 * optional domain. Dispose drops the collection, so building must happen first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using DraneNo.IODevice;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public sealed class PriroraConMonDeviceChannelParametersBuilder<TChannelParamId> : IBuildsPriroraConMonDeviceParameters, IDisposable
                      where TChannelParamId : struct
    {
        EnumeratedParametersCollection<TChannelParamId> parametersCollection;
        readonly ushort                                 channelNum;
        readonly DomainId?                              domainId;

        public PriroraConMonDeviceChannelParametersBuilder(
                                  EnumeratedParametersCollection<TChannelParamId> enumeratedParameters,
                                  ushort                                          channelNumber,
                                  DomainId?                                       ownershipDomainId = null)
        {
            PriroraAssert.Assert(enumeratedParameters != null);
            // A supplied domain must not be the default DomainId; having no domain is expressed as
            // null, and that null is passed on to ComponentId.Build.
            PriroraAssert.Assert(!ownershipDomainId.HasValue || ownershipDomainId != default(DomainId));

            parametersCollection = enumeratedParameters;
            channelNum           = channelNumber;
            domainId             = ownershipDomainId;
        }

        /// <summary>
        /// The build step indexes this dictionary with every key in the collection, so a key
        /// missing here throws KeyNotFoundException when the result is enumerated.
        /// </summary>
        static readonly Dictionary<TChannelParamId, ParameterIdAttribute> ParamIdAttributes =
                            AttributeHelpers.GetFromEnumEntries<TChannelParamId, ParameterIdAttribute>();

        /// <summary>
        /// Looked up only with the first key of each ParameterId group, so the entries in a group
        /// share that key's history.
        /// </summary>
        static readonly Dictionary<TChannelParamId, VersionedActionHistory> VersionedActionHistories =
                            VersioningExtensions.GetVersionedActionHistories<TChannelParamId>();

        #region IBuildsPriroraConMonDeviceParameters

        public IEnumerable<PriroraConMonDeviceParameter> BuildPriroraConMonDeviceParameters()
        {
            // The query is deferred: nothing runs until the result is enumerated, though the
            // collection reference is read at this call. Entries whose attribute is null are
            // skipped. For example, two keys carrying the same ParameterId yield one parameter
            // with two drivers and the first key's history.
            return parametersCollection.Select(pair => new ChannelParameterWithAttribute<KeyValuePair<TChannelParamId,
                       DeviceParameter>, ParameterIdAttribute>(pair, ParamIdAttributes[pair.Key]))
                   .Where(entry => entry.priroraConMonParamIdAttribute != null)
                   .GroupBy(entry => entry.priroraConMonParamIdAttribute.ParameterId,
                            entry => entry.channelParamIdAndParamDriver)
                   .Select(WithComponentId)
                   .Select(grouped => new GroupWithDrivers<GroupWithComponentId<IGrouping<ParameterId, KeyValuePair<TChannelParamId, DeviceParameter>>, ComponentId>,
                       KeyValuePair<TChannelParamId, DeviceParameter>[]>(grouped, grouped.grp.ToArray()))
                   .Select(withDrivers => new GroupWithHistory<GroupWithDrivers<GroupWithComponentId<IGrouping<ParameterId,
                                              KeyValuePair<TChannelParamId, DeviceParameter>>, ComponentId>, KeyValuePair<TChannelParamId, DeviceParameter>[]>, VersionedActionHistory>(
                                              withDrivers, VersionedActionHistories[withDrivers.paramDrivers[0].Key]))
                   .Select(withHistory => new PriroraConMonDeviceParameter(
                                              withHistory.au().at().componentId,
                                              withHistory.au().paramDrivers.Select(pair => pair.Value),
                                              withHistory.paramVersionActionHistory));
        }

        #endregion

        public void Dispose()
        {
            Dispose(disposing: true);
        }

        void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After this the field is null, so BuildPriroraConMonDeviceParameters must be
                // called before Dispose.
                parametersCollection = null;
            }
        }

        /// <summary>
        /// The component id combines the group's ParameterId with this builder's channel number,
        /// widened to uint, and its optional domain.
        /// </summary>
        GroupWithComponentId<IGrouping<ParameterId, KeyValuePair<TChannelParamId, DeviceParameter>>, ComponentId> WithComponentId(
            IGrouping<ParameterId, KeyValuePair<TChannelParamId, DeviceParameter>> group)
        {
            return new GroupWithComponentId<IGrouping<ParameterId, KeyValuePair<TChannelParamId, DeviceParameter>>, ComponentId>(group,
                       ComponentId.Build(group.Key, (uint)channelNum, domainId));
        }
    }
}
