/*
 * Keeps the parameters of one ownership context writable only while the local host owns them. The
 * constructor subscribes to changes of the configured ownership name and of the context's local
 * ownership state parameter, then applies the current state once. Every later change re-runs the
 * same update. After disposal, the context is cleared, and the update returns without touching any
 * parameter.
 */
using PRIRORA.Severity;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.DraneNo.Ownership;
using System;
using System.Diagnostics;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    /// <summary>
    /// Enforces ownership with certain parameters.
    /// </summary>
    public class LocalOwnershipEnforcer : HardwareObject
    {
        #region Static variables

        private static readonly TraceSource Logger = new SeverityTraceSource("DraneNo.IODevice.Ownership.LocalOwnershipEnforcer");
        /// <summary>
        /// Cleared on dispose, after which OwnershipContext returns null.
        /// </summary>
        private IOwnershipContext? ownershipContext;

        #endregion

        #region Constructors
        #endregion
        #region Properties

        /// <summary>
        /// Gets the <see cref="IOwnershipContext"/> related to this instance.
        /// </summary>
        public IOwnershipContext? OwnershipContext => ownershipContext;
        #endregion

        #region Constructors - Cont.
        #endregion
        #region Methods

        /// <summary>Constructs the <see cref="LocalOwnershipEnforcer"/> object.</summary>
        /// <param name="ownershipContext">The <see cref="IOwnershipContext"/> object to manage.</param>
        public LocalOwnershipEnforcer(IOwnershipContext ownershipContext)
        {
            this.ownershipContext = ownershipContext;

            ConfiguredOwnershipProvider.Instance.OwnershipNameChanged += OwnershipNameChanged;
            // Reads the context just stored, so it is non-null at this point.
            OwnershipContext!.LocalOwnershipStateParameter.ValueUpdated += LocalOwnershipStateChanged;

            // Applies the current state immediately, since the subscriptions only react to later
            // changes.
            UpdateParameterReadOnlyProperties();
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Applies read-only states.
        /// </summary>
        void UpdateParameterReadOnlyProperties()
        {
            var ownershipContext = OwnershipContext;
            if (ownershipContext is null)
            {
                return;
            }

            bool hostOwnsDeviceParams = ownershipContext.LocalHostIsOwner;
            bool readOnly = !hostOwnsDeviceParams;
            // Ownership gives writable parameters with PropagateAlways; without ownership,
            // parameters are read-only with the ReadOnly policy.
            var propagationPolicy = hostOwnsDeviceParams ? PropagationPolicy.PropagateAlways : PropagationPolicy.ReadOnly;

            Logger.TraceEvent(TraceEventType.Information, 0, "{0} applying read-only status {1} and propagation policy {2}.", this, readOnly, propagationPolicy);

            foreach (var parameter in ownershipContext.ParametersSubjectToOwnership)
            {
                parameter.UpdateReadOnly(this, readOnly, false);
                parameter.PropagationPolicy = propagationPolicy;
                // IsReadOnly is read back after the update rather than reusing readOnly, and only
                // parameters that end up writable have their native value refreshed.
                if (!parameter.IsReadOnly)
                {
                    parameter.RefreshNativeValue();
                }
            }
        }

        void OwnershipNameChanged(object? sender, EventArgs e) => UpdateParameterReadOnlyProperties();

        void LocalOwnershipStateChanged(object? sender, EventArgs e) => UpdateParameterReadOnlyProperties();
        #endregion

        #region Object
        public override string ToString() => $"LocalOwnershipEnforcer [{OwnershipContext}]";
        #endregion
        #region HardwareObject

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only the managed-disposal path clears the context, and the finally block
                    // runs base disposal even if this step throws.
                    ownershipContext = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
