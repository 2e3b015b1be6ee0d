using System;
using System.Diagnostics;
using DanteFacade.Location;

namespace DanteFacade.Routing
{
    public abstract partial class Device
    {
        /// <summary>
        /// The routing protocol version the device speaks; zero once the device is closed or
        /// before it is resolved.
        /// </summary>
        public unsafe ushort ProtocolVersion
        {
            get
            {
                dr_device* device = (dr_device*)m_dapiResourceId.ToPointer();
                return device == null ? (ushort)0 : Module1.dr_device_get_protocol_version(device);
            }
        }

        private static readonly unsafe dr_device_changed_fn s_deviceChanged = OnDeviceChanged;

        /// <summary>
        /// Opens the named device through the devices' native handle and registers it under the
        /// new handle; device changes then arrive at HandleChanged. Returns the native result.
        /// </summary>
        private unsafe uint OpenRemote(string name, bool isInManagedDomain)
        {
            lock (m_dapiResourceIdLock)
            {
                ++m_openAttemptsCount;

                dr_devices* devices = m_devices == null ? null : m_devices.GetDevicesHandle();
                if (devices == null)
                {
                    TraceEvent(TraceEventType.Error, 0, string.Format("OpenRemote {0}: devices have been invalidated.", name));
                    return (uint)Result.AUD_ERR_INVALIDSTATE;
                }

                dr_device* device = null;
                uint result;
                using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
                {
                    result = Module1.dr_device_open_remote(devices, context.marshal_as(name), &device);
                }
                if (result != 0)
                {
                    TraceEvent(TraceEventType.Warning, 0, string.Format("OpenRemote {0}: {1}.", name, Module1.ResultToString((Result)result)));
                    return result;
                }

                m_dapiResourceId = new IntPtr(device);
                m_resolvedInManagedDomain = isInManagedDomain;
                Instances.Register(m_dapiResourceId, this);

                m_names = new DeviceNameSet(m_dapiResourceId, name);
                m_txProperties = new DeviceTxProperties(m_dapiResourceId);
                m_rxProperties = new DeviceRxProperties(m_dapiResourceId);
                RefreshStatus();

                Module1.dr_device_set_changed_callback(device, s_deviceChanged);
                RefreshDeviceStateFromDapi();
                return 0;
            }
        }

        private static unsafe void OnDeviceChanged(dr_device* device, uint changeFlags)
        {
            Device instance = Instances.Get(new IntPtr(device));
            if (instance != null)
            {
                instance.HandleChanged(changeFlags);
            }
        }

        /// <summary>
        /// Reads whether the device runs unlicensed or locked down.
        /// </summary>
        private unsafe void RefreshStatus()
        {
            lock (m_dapiResourceIdLock)
            {
                dr_device* device = (dr_device*)m_dapiResourceId.ToPointer();
                if (device == null)
                {
                    return;
                }
                uint flags = Module1.dr_device_get_status_flags(device);
                m_unlicensed = (flags & 1) != 0;
                m_inLockdown = (flags & 2) != 0;
            }
        }
    }

    public abstract partial class Devices
    {
        /// <summary>
        /// Makes the native devices structure that routing devices are opened through.
        /// </summary>
        protected unsafe Devices(DapiEnvironment dapiEnvironment, uint componentId)
        {
            if (dapiEnvironment == null)
            {
                throw new ArgumentNullException("dapiEnvironment");
            }
            m_handleLock = new object();
            m_handle = new IntPtr(Module1.dr_devices_new(dapiEnvironment.Dapi, componentId));
            m_requestLimit = Module1.dr_devices_get_request_limit((dr_devices*)m_handle.ToPointer());
            Instances.Register(m_handle, this);
        }
    }
}
