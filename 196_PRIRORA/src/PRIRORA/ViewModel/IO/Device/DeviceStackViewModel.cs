namespace PRIRORA.ViewModel.IO.Device
{
    using PRIRORA.UIFramework;
    using System;
    using System.Collections.ObjectModel;
    using PRIRORA.NetworkTypes.IODevice;

    /// <summary>
    /// Device stack!
    /// </summary>
    public class DeviceStackViewModel : DeviceElementViewModel
    {
        /// <summary>
        /// Backing storage for <see cref="First"/> &amp; <see cref="Second"/>
        /// </summary>
        private ReadOnlyCollection<DeviceViewModelBase> m_devices;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStackViewModel"/> class.
        /// </summary>
        /// <param name="first">The first device.</param>
        /// <param name="second">The second device.</param>
        public DeviceStackViewModel(DeviceViewModelBase first, DeviceViewModelBase second)
            : base(first.Host)
        {
            // Set the name of a stack.
            Name.Display("Daisy chain");
            // The order of the collection is fixed here: index 0 is the first device and index 1
            // the second, matching the device indexes handled in ResolvePathAndDeleteImage.
            m_devices = new ReadOnlyCollection<DeviceViewModelBase>(new[] { first, second });

            ViewModel[] children = { first, second };
            AddChildren(children);

            foreach (var child in m_devices)
            {
                // Settings requests from either chained device are raised through the stack's
                // handler.
                child.RequestChangeSettings += OnRequestChangeSettings;
            }
        }

        /// <summary>
        /// Gets the first device.
        /// </summary>
        /// <value>
        /// The first device.
        /// </value>
        public DeviceViewModelBase First => m_devices?[0];

        /// <summary>
        /// Gets the second device.
        /// </summary>
        /// <value>
        /// The second device.
        /// </value>
        public DeviceViewModelBase Second => m_devices?[1];

        /// <summary>
        /// Gets a value indicating whether this instance is a device stack.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is device stack; otherwise, <c>false</c>.
        /// </value>
        public override bool IsStack => true;

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // After disposal, First and Second return null through the null-conditional
                    // access instead of throwing.
                    m_devices = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Resolves the path of the device for a potentially contained (non-stack) device view.
        /// </summary>
        /// <param name="value">The settings to resolve.</param>
        /// <returns>
        /// true when the settings identify the device
        /// </returns>
        internal override bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs value)
        {
            int deviceIndex = value.DeviceIndex;
            DeviceViewModelBase device;
            // A stack holds exactly two devices, so any index outside 0 and 1 is logged and
            // reported as not resolved.
            switch (deviceIndex)
            {
                case 0:
                    device = First;
                    break;

                case 1:
                    device = Second;
                    break;

                default:
                    System.Console.WriteLine("Got unexpected device index {0}", deviceIndex);
                    return false;
            }

            // A device that is null after disposal resolves as false, so nothing can match.
            return device?.ResolvePathAndDeleteImage(value) ?? false;
        }
    }
}
