/*
 * Overload-flag parameter that joins a signal-overload listener registry while its meter slot
 * number is valid and leaves it when the slot becomes invalid. A reported overload latches the
 * flag by applying true. Resetting the latch is handed to an optional callback set by the owner.
 */
using PRIRORA.CmdInterp;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using System;

namespace DraneNo.IODevice
{
    internal sealed class ConnectionProviderPaneEditor : SignalOverloadFlagDeviceParameter, IHandlesSignalOverload
    {
        private SignalOverloadListenerRegistry overloadRegistry;
        private Func<IHandlesSignalOverload, bool> resetLatchedOverloadCallback;

        public ConnectionProviderPaneEditor(ParameterContext context, SignalOverloadListenerRegistry registry)
            : base(context)
        {
            Name = context.Name;

            overloadRegistry = registry;
        }

        int IHandlesSignalOverload.MeterSlotNumber
        {
            get { return CachedMeterSlotNumber; }
        }

        void IHandlesSignalOverload.HandleOverload()
        {
            // An overload report sets the flag to true through the same path as a formatted value.
            ApplyFormattedValue(true);
        }

        public Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback
        {
            get { return resetLatchedOverloadCallback; }
            set { resetLatchedOverloadCallback = value; }
        }

        /// <summary>
        /// Leaving the registry when the slot becomes invalid keeps overloads from being routed to
        /// this parameter without a usable slot.
        /// </summary>
        protected override void OnSlotNumberInvalidated()
        {
            overloadRegistry?.DeregisterHandler(this);
        }

        protected override void OnSlotNumberValidated()
        {
            overloadRegistry?.RegisterHandler(this);
        }

        protected override bool ResetLatchedOverload()
        {
            // With no callback set, the reset reports false.
            return (ResetLatchedOverloadCallback != null) &&
                ResetLatchedOverloadCallback(this);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ResetLatchedOverloadCallback = null;

                    // The handler is deregistered only if the slot is still valid, since only then
                    // is it registered. Nulling the registry afterwards makes later slot events do
                    // nothing.
                    if ((overloadRegistry != null) &&
                        SlotNumberValid)
                    {
                        overloadRegistry.DeregisterHandler(this);
                    }
                    overloadRegistry = null;
                }
            }
            finally
            {
                // Base disposal runs even if deregistration throws.
                base.Dispose(disposing);
            }
        }
    }
}
