/*
 * Exposes whether the local host owns a device as an OwnershipState value, and translates it to
 * and from the Owner values that the device reports. Reads and writes of the device value go
 * through SlavedToPriroraConMonDeviceComponentExtensions.Instance, using the value manager set
 * through the explicit ISupportsConMonValueManager property. A request for Mine is sent as the
 * owner built by LocalHostOwnership and a request for NotOwned is sent as Owner.None. OwnedByOther
 * and Error can only be reported, never requested. Snapshot and bulk-status filters decide when a
 * received value may replace the state the local host already holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.UtilsLib;
using PRIRORA.ProjectLib;

namespace PRIRORA.DraneNo.IODevice.Ownership.Control
{
    public sealed class LocalOwnershipStateDeviceParameter : DeviceParameter<Owner, OwnershipState>, ISupportsConMonValueManager
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(nameof(LocalOwnershipStateDeviceParameter), SourceLevels.Information);

        /// <summary>
        /// Built once from the enum's names. AcceptedValues returns it.
        /// </summary>
        private static readonly string AcceptedValuesString = EnumerableExtensions.AsString(Enum.GetNames(typeof(OwnershipState)));

        static LocalOwnershipStateDeviceParameter()
        {
            // Registers EnumParameter<OwnershipState> with Parameter's known types. This runs once
            // per process, before the first instance is built.
            Parameter.AddKnownTypes(new[] { typeof(EnumParameter<OwnershipState>) });
        }

        public LocalOwnershipStateDeviceParameter(ParameterContext context) : base(context.Host)
        {
            // Mine and OwnedByOther depend on comparison with the locally built owner, so a change
            // of the configured ownership name must cause the current owner to be classified
            // again.
            DraneNo.Ownership.ConfiguredOwnershipProvider.Instance.OwnershipNameChanged += OnOwnershipNameChanged;
            Name = context.Name;
        }

        private void OnOwnershipNameChanged(object o, EventArgs eventArgs)
        {
            Owner owner;
            // Reclassifies only when a current owner can be read through the value manager.
            if (GetCurrentNativeValue(out owner))
            {
                // FormattedValue should change to reflect new local host ownership
                ProcessNativeValue(owner, false);
            }
        }

        /// <summary>
        /// Every read and write of the device value passes this manager on. GetCurrentNativeValue
        /// and SetValueInHost therefore depend on it having been set.
        /// </summary>
        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get; set; }

        public override void BuildNetParameter()
        {
            NetParameter = new EnumParameter<OwnershipState>(Name, this);
        }

        /// <summary>
        /// A snapshot is applied only when the base allows it and the value is Mine. If no
        /// confirmed value has arrived yet, it is applied. Otherwise the confirmed state must be
        /// NotOwned or Error, or also OwnedByOther when the server was loaded with
        /// "WithOwnershipOverride". Example: if the confirmed state is OwnedByOther and that
        /// argument is absent, the result is false, so a snapshot does not take a device from
        /// another owner.
        /// </summary>
        protected override bool ShouldApplySnapshot(OwnershipState value)
        {
            if (!base.ShouldApplySnapshot(value))
            {
                return false;
            }

            if (value != OwnershipState.Mine)
            {
                return false;
            }

            if (!ReceivedAnyConfirmedValue)
            {
                return true;
            }

            // If Project or Server is missing, the chain yields null, and GetValueOrDefault treats
            // null as false.
            bool? hasOverrideArgument = Singleton<PRIRORA.ProjectLib.Project>.Instance?.Server?.HasLoadArgument("WithOwnershipOverride");
            bool withOwnershipOverride = hasOverrideArgument.GetValueOrDefault();

            List<OwnershipState> acceptableOwnershipState = new List<OwnershipState>
            {
                OwnershipState.NotOwned,
                OwnershipState.Error
            };
            if (withOwnershipOverride) acceptableOwnershipState.Add(OwnershipState.OwnedByOther);

            return (acceptableOwnershipState.Contains(ConfirmedFormattedValue));
        }

        protected override bool SetValue(string paramValue)
        {
            OwnershipState state;
            // This overload of Enum.TryParse matches case exactly, so "Mine" parses and "mine"
            // does not.
            if (Enum.TryParse(paramValue, out state))
            {
                return RequestSet(state);
            }
            else
            {
                return false;
            }
        }

        public override string AcceptedValues
        {
            get
            {
                return AcceptedValuesString;
            }
        }

        protected override bool AreConsideredEqual(OwnershipState first, OwnershipState second)
        {
            return (first == second);
        }

        public override bool ConvertFormattedValueToNativeValue(OwnershipState formattedValue, out Owner nativeValue)
        {
            // Only NotOwned and Mine can become an Owner to send. The false result for
            // OwnedByOther and Error makes SetValueInHost refuse those requests before anything is
            // traced or sent.
            switch (formattedValue)
            {
                case OwnershipState.NotOwned:
                    nativeValue = Owner.None;
                    return true;
                case OwnershipState.Mine:
                    nativeValue = LocalHostOwnership.Instance.BuildOwner();
                    // The conversion fails when the local host owner cannot be built.
                    return nativeValue != null;
                case OwnershipState.OwnedByOther:
                case OwnershipState.Error:
                    nativeValue = null;
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("formattedValue");
            }
        }

        public override bool ConvertNativeValueToFormattedValue(Owner nativeValue, out OwnershipState formattedValue)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Received Owner: {0}", nativeValue);
            // A null owner is not converted. The out value is set to NotOwned only because an out
            // parameter must be assigned.
            if (nativeValue == null)
            {
                formattedValue = OwnershipState.NotOwned;
                return false;
            }

            // When the device reports Owner.None, it is classified as Error here. The bulk-status
            // check in ShouldPropagateReceivedNativeValue classifies the same Owner.None as
            // NotOwned.
            if (nativeValue.Equals(Owner.None))
            {
                formattedValue = OwnershipState.Error;
            }
            else
            {
                Owner localHostOwner = LocalHostOwnership.Instance.BuildOwner();
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Local Owner: {0}", localHostOwner);
                // The check runs only when a local owner exists and warning tracing is on. It
                // warns when exactly one of ID and name differs. For example, the same ID with a
                // different name logs "on Name"; if both differ, it is simply another owner and
                // nothing is logged.
                if (localHostOwner != null && TraceSource.Switch.ShouldTrace(TraceEventType.Warning))
                {
                    bool idMismatch = !nativeValue.Id.Equals(localHostOwner.Id);
                    bool nameMismatch = !nativeValue.Name.Equals(localHostOwner.Name);
                    if (idMismatch != nameMismatch)
                    {
                        string type = idMismatch ? "on ID" : "on Name";
                        string mismatch = idMismatch ? $"{nativeValue.Id} != {localHostOwner.Id}" : $"{nativeValue.Name} != {localHostOwner.Name}";
                        TraceSource.TraceEvent(TraceEventType.Warning, 0, "Ownership Mismatch {0}: {1}", type, mismatch);
                    }
                }
                // Mine requires equality with the whole local owner. Any other owner is
                // OwnedByOther.
                formattedValue = nativeValue.Equals(localHostOwner) ? OwnershipState.Mine : OwnershipState.OwnedByOther;
            }

            return true;
        }

        public override bool GetCurrentNativeValue(out Owner nativeValue)
        {
            return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(((ISupportsConMonValueManager)this).ConMonValueManager, out nativeValue);
        }

        protected override bool SetValueInHost(OwnershipState formattedValue)
        {
            Owner owner;
            if (!ConvertFormattedValueToNativeValue(formattedValue, out owner))
            {
                return false;
            }
            // The owner here is never null, because the conversion succeeded. That satisfies the
            // assert in TraceOwnershipChange.
            TraceOwnershipChange(owner);
            bool result = SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(this, ((ISupportsConMonValueManager)this).ConMonValueManager, owner);
            if (!result)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to submit request to change ownership state of {0} to {1}.", base.Host, owner);
            }
            return result;
        }

        protected override bool ShouldPropagateReceivedNativeValue(Owner nativeValue, bool isValueFromBulkStatus)
        {
            if (!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }
            // This applies only to bulk status that arrives after a value has been set. While the
            // state is Mine, a bulk report of NotOwned or Mine is dropped. While the state is
            // NotOwned, a report of Mine is dropped. Example: the state is Mine and the bulk
            // report is Owner.None, classified as NotOwned, so it is ignored and the state stays
            // Mine. OwnedByOther always reaches the base check.
            if (isValueFromBulkStatus && HasSetFormattedValue)
            {
                OwnershipState formattedValue = (nativeValue.Equals(Owner.None) ? OwnershipState.NotOwned : (nativeValue.Equals(LocalHostOwnership.Instance.BuildOwner())) ? OwnershipState.Mine : OwnershipState.OwnedByOther);
                if ((formattedValue == OwnershipState.NotOwned || formattedValue == OwnershipState.Mine) && FormattedValue == OwnershipState.Mine)
                {
                    return false;
                }
                if (formattedValue == OwnershipState.Mine && FormattedValue == OwnershipState.NotOwned)
                {
                    return false;
                }
            }
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }

        protected override bool IsFormattedValueSetViaDependency => SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this)?.ConMonValueManager);

        private void TraceOwnershipChange(Owner owner)
        {
            PriroraAssert.Assert(owner != null, "owner != null");
            // An owner whose ID is OwnerId.None is traced as a release. Any other ID is traced as
            // taking ownership.
            string verb = owner.Id != OwnerId.None ? "Making local host the owner" : "Releasing ownership";
            TraceSource.TraceEvent(TraceEventType.Information, 0, "{0} of {1}.", verb, base.Host);
        }

        public sealed class Factory : ParameterFactory
        {
            /// <summary>
            /// The behaviours argument is not used.
            /// </summary>
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new LocalOwnershipStateDeviceParameter(context);
            }
        }
    }
}
