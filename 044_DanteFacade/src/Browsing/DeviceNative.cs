using System;

namespace DanteFacade.Browsing
{
    /// <summary>
    /// Reads of a browsed device's native data by handle. A zero handle or missing data gives
    /// null.
    /// </summary>
    public partial class Device
    {
        private bool DapiResourceIdIsValid
        {
            get { return m_dapiResourceId != IntPtr.Zero; }
        }

        private static unsafe string DeviceString(sbyte* chars)
        {
            return chars == null ? null : new string(chars);
        }

        private static unsafe string DeviceName(IntPtr dapiResourceId)
        {
            db_browse_device* device = (db_browse_device*)dapiResourceId.ToPointer();
            return device == null ? null : DeviceString(Module1.db_browse_device_get_name(device));
        }

        private static unsafe string DeviceDefaultName(IntPtr dapiResourceId)
        {
            db_browse_device* device = (db_browse_device*)dapiResourceId.ToPointer();
            return device == null ? null : DeviceString(Module1.db_browse_device_get_default_name(device));
        }

        private static unsafe string DeviceRouterInfo(IntPtr dapiResourceId)
        {
            db_browse_device* device = (db_browse_device*)dapiResourceId.ToPointer();
            return device == null ? null : DeviceString(Module1.db_browse_device_get_router_info(device));
        }

        private static unsafe InstanceId DeviceInstanceId(IntPtr dapiResourceId)
        {
            db_browse_device* device = (db_browse_device*)dapiResourceId.ToPointer();
            dante_instance_id* instanceId = device == null ? null : Module1.db_browse_device_get_instance_id(device);
            return instanceId == null ? null : new InstanceId(*instanceId);
        }

        private static unsafe Id64 DeviceModelId(IntPtr dapiResourceId)
        {
            db_browse_device* device = (db_browse_device*)dapiResourceId.ToPointer();
            dante_id64* id = device == null ? null : Module1.db_browse_device_get_model_id(device);
            return id == null ? null : new Id64((byte*)id);
        }

        private static unsafe Id64 DeviceConMonVendorId(IntPtr dapiResourceId)
        {
            db_browse_device* device = (db_browse_device*)dapiResourceId.ToPointer();
            dante_id64* id = device == null ? null : Module1.db_browse_device_get_vendor_id(device);
            return id == null ? null : new Id64((byte*)id);
        }

        /// <summary>
        /// The same device is the one with the same Dante device id.
        /// </summary>
        private static bool IsSameDevice(Device device, IntPtr dapiResourceId)
        {
            InstanceId instanceId = DeviceInstanceId(dapiResourceId);
            InstanceId known = device.DanteInstanceId;
            return instanceId != null && known != null && instanceId.DanteDeviceId != null
                && instanceId.DanteDeviceId.Equals(known.DanteDeviceId);
        }
    }
}
