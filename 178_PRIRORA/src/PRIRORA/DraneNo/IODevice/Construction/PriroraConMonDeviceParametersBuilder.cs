/*
 * Turns a collection of enumerated device parameters into protocol parameters keyed by
 * ComponentId. Enum entries are matched to their ParameterId attributes, and entries without one
 * are dropped. The rest are grouped so that several drivers can share one protocol parameter id.
 * Each group yields one parameter carrying all its drivers and a versioned action history. Dispose
 * releases the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;
using DraneNo.IODevice;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public sealed class PriroraConMonDeviceParametersBuilder<TDeviceParamId> : IBuildsPriroraConMonDeviceParameters, IDisposable where TDeviceParamId : struct
    {
        private EnumeratedParametersCollection<TDeviceParamId> m_enumeratedParameters;

        public PriroraConMonDeviceParametersBuilder(EnumeratedParametersCollection<TDeviceParamId> enumeratedParameters)
        {
            PriroraAssert.Assert(enumeratedParameters != null);
            m_enumeratedParameters = enumeratedParameters;
        }

        /// <summary>
        /// Static fields are computed once per closed generic type, so each TDeviceParamId enum is
        /// scanned only once.
        /// </summary>
        private static readonly Dictionary<TDeviceParamId, ParameterIdAttribute> s_parameterIdAttributes = AttributeHelpers.GetFromEnumEntries<TDeviceParamId, ParameterIdAttribute>();

        private static readonly Dictionary<TDeviceParamId, VersionedActionHistory> s_versionedActionHistories = VersioningExtensions.GetVersionedActionHistories<TDeviceParamId>();

        public IEnumerable<PriroraConMonDeviceParameter> BuildPriroraConMonDeviceParameters()
        {
            // Entries whose enum value lacks a ParameterId attribute are removed, and the
            // remaining entries are grouped by attribute id, so two enum values tagged with the
            // same id become one group.
            IEnumerable<IGrouping<ParameterId, KeyValuePair<TDeviceParamId, DeviceParameter>>> parameterGroups =
                from devParam in m_enumeratedParameters
                select new DeviceParameterWithAttribute<KeyValuePair<TDeviceParamId, DeviceParameter>, ParameterIdAttribute>(devParam, s_parameterIdAttributes[devParam.Key]) into paramWithAttribute
                where paramWithAttribute.priroraConMonParamIdAttribute != null
                group paramWithAttribute.deviceParamIdAndParamDriver by paramWithAttribute.priroraConMonParamIdAttribute.ParameterId;

            // Output is produced lazily with yield return, so the collection is read only when
            // enumerated and this must happen before Dispose clears it.
            foreach (IGrouping<ParameterId, KeyValuePair<TDeviceParamId, DeviceParameter>> parameterGroup in parameterGroups)
            {
                // Every group gets component 0 in the Device domain, so the parameter id alone
                // tells built entries apart.
                ComponentId componentId = ComponentId.Build(parameterGroup.Key, 0u, DomainId.Device);
                KeyValuePair<TDeviceParamId, DeviceParameter>[] paramIdAndParam = parameterGroup.ToArray();
                // Each group is non-empty by construction, and only its first enum entry's history
                // is used for the whole group.
                VersionedActionHistory versionedActionHistory = s_versionedActionHistories[paramIdAndParam[0].Key];
                yield return new PriroraConMonDeviceParameter(componentId, from p in paramIdAndParam select p.Value, versionedActionHistory);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposal only drops the reference to the collection and does not dispose the collection
        /// itself.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_enumeratedParameters = null;
            }
        }
    }
}
