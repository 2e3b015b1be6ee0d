/*
 * Exposes the name of a device's owner as a text parameter and converts between that text and
 * Owner values. Text written to the parameter is resolved to an OwnerId through the injected
 * OwnershipResolver and becomes an Owner at level OwnerLevel. A null owner read back from the
 * device gives empty text. Reads and writes of the device value go through
 * SlavedToPriroraConMonDeviceComponentExtensions.Instance and the value manager set through
 * ISupportsConMonValueManager, as LocalOwnershipStateDeviceParameter does.
 */
using System;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DraneNo.IODevice.Ownership.Control
{
    /// <summary>
    /// Parameter that gives the owner name of a device.
    /// </summary>
    [ParameterType(typeof(OwnerNameParameter))]
    public sealed class OwnerNameDeviceParameter : DeviceParameter<Owner, string>, ISupportsConMonValueManager
    {
        /// <summary>
        /// Every Owner built from a name gets this level.
        /// </summary>
        public const uint OwnerLevel = 0;

        private readonly OwnershipResolver ownershipResolver;

        public OwnerNameDeviceParameter(ParameterContext context, OwnershipResolver ownershipResolver) : base(context.Host)
        {
            this.ownershipResolver = ownershipResolver;

            Name = context.Name;
            // Requests empty text as the first value. SetValue lets it through because it is not
            // null, and this happens before any value manager has been set.
            SetValue(string.Empty);
        }

        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get; set; }


        public override void BuildNetParameter()
        {
            NetParameter = new OwnerNameParameter(Name, this);
        }

        protected override bool SetValue(string paramValue)
        {
            // Null text is rejected without a request. Empty text is requested, but
            // ConvertFormattedValueToNativeValue later refuses it.
            return paramValue != null && RequestSet(paramValue);
        }

        public override string AcceptedValues
        {
            get
            {
                // Gives empty text rather than a fixed list, because any name may be entered.
                return string.Empty;
            }
        }

        protected override bool AreConsideredEqual(string first, string second)
        {
            return String.Equals(first, second);
        }

        public override bool ConvertFormattedValueToNativeValue(string formattedValue, out Owner nativeValue)
        {
            nativeValue = null;

            string name = formattedValue;
            // Null or empty text has no owner to build, so SetValueInHost returns false for it.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // Text that OwnerName does not accept as a valid name becomes OwnerName.None, and
            // OwnerName.None is still passed to the resolver.
            OwnerName ownerName = (OwnerName.StringDefinesValidName(name)) ? new OwnerName(name) : OwnerName.None;
            OwnerId ownerId = ownershipResolver.Resolve(ownerName);
            // A name the resolver cannot map to an ID yields no Owner, so nothing is sent to the
            // device.
            if (ownerId == null)
            {
                return false;
            }

            nativeValue = new Owner(ownerId, ownerName, OwnerLevel);
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(Owner nativeValue, out string formattedValue)
        {
            // A null owner and an owner shown as empty text look the same to readers of this
            // parameter.
            formattedValue = nativeValue == null ? string.Empty : nativeValue.Name.ToString();
            return true;
        }

        public override bool GetCurrentNativeValue(out Owner nativeValue)
        {
            return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(((ISupportsConMonValueManager)this).ConMonValueManager, out nativeValue);
        }

        protected override bool IsFormattedValueSetViaDependency => SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this)?.ConMonValueManager);

        protected override bool SetValueInHost(string formattedValue)
        {
            Owner owner;
            // A failed conversion stops here, before the value manager is used.
            if (!ConvertFormattedValueToNativeValue(formattedValue, out owner))
            {
                return false;
            }
            ISupportsConMonValueManager thisSatisfiesConMonValueManager = this;
            return SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(this, thisSatisfiesConMonValueManager.ConMonValueManager, owner);
        }
        
        protected override bool ShouldPropagateReceivedNativeValue(Owner nativeValue, bool isValueFromBulkStatus)
        {
            // Applies the shared filter and then the base check. Unlike the ownership state
            // parameter, there is no special handling of bulk status.
            if (!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }

        public sealed class Factory : ParameterFactory
        {
            private readonly OwnershipResolver ownershipResolver;

            /// <summary>
            /// The factory keeps one resolver and passes it to every parameter it builds.
            /// </summary>
            public Factory(OwnershipResolver ownershipResolver)
            {
                this.ownershipResolver = ownershipResolver;
            }

            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new OwnerNameDeviceParameter(context, ownershipResolver);
            }
        }
    }
}
