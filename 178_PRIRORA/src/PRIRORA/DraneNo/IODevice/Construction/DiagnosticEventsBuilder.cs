namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System;
    using System.Linq;

    using PRIRORA.WelveZo;
    using PRIRORA.IODevice;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Domains;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;

    /// <summary>
    /// Builds one diagnostic device IO for each EventId value, and only for logical IO.
    /// </summary>
    public abstract class DiagnosticEventsBuilder<TDiagnosticEvent> : DeviceIOBuilder
        where TDiagnosticEvent : DanteDeviceIO
    {
        /// <summary>
        /// Builds the device IOs for a given domain and event.
        /// </summary>
        /// <param name="eventId">The event for IO construction.</param>
        /// <param name="slot">The domain of the IO.</param>
        /// <returns>A device IO for the specified domain and event.</returns>
        protected abstract TDiagnosticEvent BuildOne(EventId eventId, Slot slot);

        /// <inheritdoc/>
        public sealed override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            // Other IO styles get no diagnostic events, as an empty array rather than null.
            if (ioFamilyProfile.IoStyle != IoStyle.Output)
            {
                return new DeviceIO[0];
            }

            var slot = ioFamilyProfile.Slot;
            // Enum.GetValues yields one IO for each declared EventId, in ascending value order.
            return Enum.GetValues(typeof(EventId)).Cast<EventId>().Select(e => this.BuildOne(e, slot)).Cast<DeviceIO>()
                .ToArray();
        }
    }
}
