/*
 * Base view model for a device element. It creates the name, auto-detected and online child view
 * models, keeps an optional host, and passes settings-change requests from child device IOs up to
 * its owner. A subclass registers each IO through AddChildDeviceIO, which subscribes to the IO's
 * SettingsChangeRequested event. When that event fires, the handler stamps the request with this
 * element's Index and forwards it through OnRequestChangeSettings to whatever target is assigned
 * to RequestChangeSettings. Settings coming back are handed to ResolvePathAndDeleteImage, which
 * each subclass implements.
 */
#region Using Directives

using System;

using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;

#endregion

namespace PRIRORA.ViewModel.IO.Device
{
    public abstract class DeviceElementViewModel : ServerStateViewModel
    {
        #region Construction

        /// <summary>
        /// host defaults to null, so Host can be null for elements built without one.
        /// </summary>
        protected DeviceElementViewModel(IHostsDevices host = null)
        {
            Host = host;

            AddChildren(Name = new NameViewModel(),
                        WasAutoDetected = new BoolViewModel(),
                        IsOnline = new BoolViewModel());
        }

        #endregion

        #region Events

        /// <summary>
        /// This is a public delegate field, not an event, so outside code assigns it directly and
        /// an assignment replaces any earlier target.
        /// </summary>
        public Action<DeviceIOSettingsValueEventArgs> RequestChangeSettings;

        #endregion

        #region Properties

        private IHostsDevices host;
        public IHostsDevices Host
        {
            get { return host; }
            private set
            {
                host = value;
            }
        }

        private NameViewModel name;
        public NameViewModel Name
        {
            get { return name; }
            protected set
            {
                name = value;
            }
        }

        /// <summary>
        /// The base returns 0, and HandleDeviceIORequestChangeSettings copies this value into every
        /// forwarded request as DeviceIndex.
        /// </summary>
        public virtual int Index { get { return default(int); } }

        private BoolViewModel wasAutoDetected;
        public BoolViewModel WasAutoDetected
        {
            get { return wasAutoDetected; }
            private set
            {
                wasAutoDetected = value;
            }
        }

        private BoolViewModel isOnline;
        public BoolViewModel IsOnline
        {
            get { return isOnline; }
            private set
            {
                isOnline = value;
            }
        }

        public virtual bool IsStack { get { return false; } }
        public virtual bool IsDaisyChainable { get { return false; } }

        #endregion

        #region Methods

        /// <summary>
        /// Clearing RequestChangeSettings drops the outside target, so nothing is forwarded after
        /// disposal. The finally makes the base disposal run even if a setter throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Host = null;
                    Name = null;
                    WasAutoDetected = null;
                    IsOnline = null;

                    RequestChangeSettings = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The event is hooked only when AddChildren accepts the IO. A false return leaves the IO
        /// unsubscribed and tells the caller it was not added.
        /// </summary>
        protected bool AddChildDeviceIO(DeviceIOViewModel deviceIO)
        {
            if (!AddChildren(deviceIO))
                return false;

            deviceIO.SettingsChangeRequested += HandleDeviceIORequestChangeSettings;
            return true;
        }

        protected virtual void OnRequestChangeSettings(DeviceIOSettingsValueEventArgs e)
        {
            // Copying the delegate to a local before the null check means that clearing the field
            // between the check and the call cannot cause a null call.
            Action<DeviceIOSettingsValueEventArgs> requestChangeSettings = RequestChangeSettings;
            if (requestChangeSettings != null)
                requestChangeSettings(e);
        }

        internal abstract bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs e);

        private void HandleDeviceIORequestChangeSettings(object sender, DeviceIOSettingsValueEventArgs e)
        {
            // This changes the shared args object, so the original sender and every other holder
            // of these args see the DeviceIndex set here.
            e.DeviceIndex = Index;
            OnRequestChangeSettings(e);
        }

        #endregion
    }
}
