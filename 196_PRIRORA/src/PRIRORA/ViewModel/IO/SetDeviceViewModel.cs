namespace PRIRORA.ViewModel.IO
{
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.UIFramework.Assigner;
    using System.Linq;

    /// <summary>
    /// Interface to select a device from a site controller
    /// </summary>
    public class SetDeviceViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Set the classification on a given device.
        /// </summary>
        /// <param name="deviceNumber">The device number.
        /// Start at 1, which is the first device.</param>
        /// <param name="classification">The classification.</param>
        /// <returns>false if not found, true if successful.</returns>
        public bool SetByClassification(int deviceNumber, Classification classification)
        {
            // The control is read once into a local, so the null check and the Send act on the
            // same instance.
            var eventAssignerControl = EventAssignerControl;
            if (eventAssignerControl is null)
            {
                return false;
            }

            // Only a single device is sent per request, wrapped in an array because the event args
            // take a collection.
            var toSend = new[]
            {
                new DeviceSettings
                {
                    Classification = classification,
                    // The request should be zero indexed
                    Index = (ushort)(deviceNumber - 1)
                }
            };
            var args = new DevicesSettingsValueEventArgs(toSend);
            eventAssignerControl.Send(args);
            return true;
        }

        /// <summary>
        /// Clears the classification of a given device.
        /// </summary>
        /// <param name="deviceNumber">The device number.
        /// Start at 1, which is the first device.</param>
        public void Clear(int deviceNumber)
        {
            // When no event control is present, the clear is silently dropped and the caller gets
            // no signal, unlike SetByClassification.
            var eventAssignerControl = EventAssignerControl;
            eventAssignerControl?.Send(new DevicesSettingsValueEventArgs(new[]
            {
                new DeviceSettings
                {
                    // Clearing means sending the None classification, converted to the same
                    // zero-based index as a set, so device 1 goes out as index 0.
                    Classification = Classification.None,
                    Index = (ushort)(deviceNumber - 1)
                }
            }));
        }
    }
}
