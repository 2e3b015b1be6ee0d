/*
 * Recognises Dante devices by manufacturer and model. Each instance registers itself with the
 * device host when it is constructed. CheckBrowsedDevice then decides whether a browsed device
 * belongs to it: the browsed manufacturer must equal ManufacturerId, and the browsed model must
 * appear in ModelIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using DanteFacade;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{
    public abstract class DanteDeviceClassification : Classification
    {
        protected DanteDeviceClassification(string name)
            : base(name, false)
        {
            // This runs before any derived constructor body, so the instance is registered while
            // derived fields still hold their defaults.
            DanteDevicesHost.Instance.RegisterSupportedClassification(this);
        }

        [CanBeNull]
        public virtual string ManufacturerId
        {
            get { return string.Empty; }
        }

        public virtual IEnumerable<Id64> ModelIds
        {
            get { yield break; }
        }

        /// <summary>
        /// The name a device of this classification goes by when it has no name of its own (the
        /// Prirora models' classifications name theirs); none by default.
        /// </summary>
        [CanBeNull]
        public virtual string DefaultName
        {
            get { return null; }
        }

        public virtual bool IsGeneric
        {
            // A classification with no model ids is generic. The base CheckBrowsedDevice never
            // matches one, because ModelIds.Contains is false for an empty sequence.
            get { return ModelIds.Any() == false; }
        }

        protected internal virtual bool CheckBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null);

            string manufacturerId = browsedDeviceProperties.ManufacturerId;
            Id64 modelId = browsedDeviceProperties.ModelId;

            // A missing manufacturer or model means no match, rather than a match on the part that
            // is present.
            if (manufacturerId == null || modelId == null)
            {
                return false;
            }

            return ManufacturerId.Equals(browsedDeviceProperties.ManufacturerId) && ModelIds.Contains(modelId);
        }
    }
}
