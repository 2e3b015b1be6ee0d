/*
 * Wraps a native browse-device handle as a managed Device and keeps one Device per registered
 * handle in the static Instances registry. RevalidateOrBuild runs when a handle appears: it first
 * tries to revive a Device from InvalidatedInstances, then to rebind a registered Device, and
 * builds a new one only when the handle yields an instance id that has a device id. Invalidate
 * moves a Device out of the registry into InvalidatedInstances and zeroes its handle. Revalidate
 * reverses that through ReplaceDapiResourceId, which re-registers the Device and calls Refresh.
 * Refresh caches ids and names read through native calls, and most reads of the handle and cached
 * fields take m_dapiResourceIdLock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using static DanteApiNative;

namespace DanteFacade.Browsing
{
    public partial class Device : NetworkNode
    {
        
        /// <summary>
        /// Native handle for this device, and also this Device's key in Instances, so it is changed
        /// only in ReplaceDapiResourceId and Invalidate, which keep the registry in step. It is
        /// IntPtr.Zero after Invalidate.
        /// </summary>
        private IntPtr m_dapiResourceId;
        
        /// <summary>
        /// Guards the handle and the fields Refresh writes. The constructor creates it before
        /// Register or Refresh run.
        /// </summary>
        private object m_dapiResourceIdLock;
        
        private InstanceId m_danteInstanceId;
        
        private Id64 m_manufacturerId;
        
        /// <summary>
        /// Manufacturer id bytes read as text up to the first zero byte. Refresh sets it in the
        /// same step as m_manufacturerId.
        /// </summary>
        private string m_manufacturerIdCharsAsString;
        
        private Id64 m_conMonVendorId;
        
        private Id64 m_modelId;
        
        private string m_name;
        
        private string m_defaultName;
        
        private string m_routerInfo;
        
        /// <summary>
        /// Local time when the Device was constructed. Revalidating or rebinding does not change
        /// it.
        /// </summary>
        private System.DateTime m_initialDiscoveryTime;
        
        /// <summary>
        /// Stays MinValue until a Refresh gets past its validity check.
        /// </summary>
        private System.DateTime m_lastRefreshTime;
        
        /// <summary>
        /// Set when Refresh can no longer read an instance id that an earlier Refresh did read.
        /// Cleared on the next Refresh that reads one.
        /// </summary>
        private bool m_lostContact;
        
        /// <summary>
        /// Maps a native handle to a Device. It returns null at once when the handle gives a null
        /// name or an empty default name. Otherwise it checks invalidated Devices by name, default
        /// name or IsSameDevice, then registered Devices by handle, name, default name or
        /// IsSameDevice, and rebinds the first match to the handle. If nothing matches, it builds a
        /// new Device, but only when the instance id and its DanteDeviceId are both non-null;
        /// otherwise it returns null.
        /// </summary>
        internal static Device RevalidateOrBuild(IntPtr dapiResourceId, ref bool built)
        {
            // Reset first so that every path that does not construct a Device reports false.
            built = false;
            string dapiResourceName = DeviceName(dapiResourceId);
            string dapiResourceDefaultName = DeviceDefaultName(dapiResourceId);
            if (((dapiResourceName != null) 
                        && !string.IsNullOrEmpty(dapiResourceDefaultName)))
            {
                // Invalidated Devices are checked before registered ones, so a device that
                // reappears gets its earlier Device object back.
                foreach (Device invalidatedDevice in InvalidatedInstances)
                {
                    if ((((dapiResourceName != null) 
                                && string.Equals(invalidatedDevice.Name, dapiResourceName)) 
                                || ((dapiResourceDefaultName != null) 
                                && string.Equals(invalidatedDevice.DefaultName, dapiResourceDefaultName))))
                    {
                        // Returning right after Revalidate matters, because Revalidate removes
                        // this entry from InvalidatedInstances and going on with the foreach would
                        // then fail.
                        invalidatedDevice.Revalidate(dapiResourceId);
                        return invalidatedDevice;
                    }
                    else
                    {
                        Device dev = invalidatedDevice;
                        if (IsSameDevice(dev, dapiResourceId))
                        {
                            invalidatedDevice.Revalidate(dapiResourceId);
                            return invalidatedDevice;
                        }
                    }
                }
                // All returns a copied array, so the Deregister and Register calls made by
                // ReplaceDapiResourceId do not disturb this loop.
                Device[] devices = Device.Instances.All;
                for (int i = 0; (i < devices.Length); i = (i + 1))
                {
                    Device extantDevice = devices[i];
                    // A match on the same handle deregisters and re-registers the same key, and it
                    // still triggers a Refresh.
                    if ((extantDevice.m_dapiResourceId.Equals(dapiResourceId) 
                                || ((dapiResourceName != null) 
                                && string.Equals(extantDevice.Name, dapiResourceName)) 
                                || ((dapiResourceDefaultName != null) 
                                && string.Equals(extantDevice.DefaultName, dapiResourceDefaultName))))
                    {
                        extantDevice.ReplaceDapiResourceId(dapiResourceId);
                        return extantDevice;
                    }
                    Device dev = extantDevice;
                    if (IsSameDevice(dev, dapiResourceId))
                    {
                        extantDevice.ReplaceDapiResourceId(dapiResourceId);
                        return extantDevice;
                    }
                }
                // Reached only when no existing Device matched. A handle without a readable device
                // id yields null and no Device.
                InstanceId instanceId = DeviceInstanceId(dapiResourceId);
                if (((instanceId != null) 
                            && instanceId.DanteDeviceId != null))
                {
                    built = true;
                    return new Device(dapiResourceId);
                }
                return null;
            }
            return null;
        }
        
        /// <summary>
        /// Returns a copy made at call time, so Devices registered or removed later are not
        /// reflected.
        /// </summary>
        public static IEnumerable<Device> GetAllValidDevices()
        {
            return Device.Instances.All;
        }
        
        /// <summary>
        /// Copies the list while holding a lock on it, so the caller gets a fixed array.
        /// </summary>
        public static IEnumerable<Device> GetAllInvalidatedDevices()
        {
            lock (Device.InvalidatedInstances)
            {
                Device[] array = new Device[Device.InvalidatedInstances.Count];
                Device.InvalidatedInstances.CopyTo(array);
                return array;
            }
        }
        
        /// <summary>
        /// Registers under the handle before Refresh runs, so the Device can be found by its handle
        /// during the first refresh. Until Refresh fills them, the cached ids and names are null.
        /// </summary>
        internal Device(IntPtr dapiResourceId)
        {
            this.m_dapiResourceIdLock = new object();
            this.m_dapiResourceId = dapiResourceId;
            this.m_danteInstanceId = null;
            this.m_manufacturerId = null;
            this.m_manufacturerIdCharsAsString = null;
            this.m_conMonVendorId = null;
            this.m_modelId = null;
            this.m_name = null;
            this.m_defaultName = null;
            this.m_routerInfo = null;
            this.m_initialDiscoveryTime = System.DateTime.Now;
            this.m_lastRefreshTime = System.DateTime.MinValue;
            this.m_lostContact = false;
            Device.Instances.Register(this.m_dapiResourceId, this);
            this.Refresh();
        }
        
        public System.DateTime InitialDiscoveryTime
        {
            get
            {
                return this.m_initialDiscoveryTime;
            }
        }
        
        public System.DateTime LastRefreshTime
        {
            get
            {
                return this.m_lastRefreshTime;
            }
        }
        
        /// <summary>
        /// InContact and LostContact reflect only the outcome of the last Refresh, not a live
        /// check.
        /// </summary>
        public bool InContact
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (this.m_lostContact == false);
            }
        }
        
        public bool LostContact
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_lostContact;
            }
        }
        
        /// <summary>
        /// A Device counts as invalidated once its handle is no longer valid; Invalidate brings
        /// this about by setting the handle to zero.
        /// </summary>
        public override bool IsInvalidated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return (this.DapiResourceIdIsValid == false);
                }
            }
        }
        
        /// <summary>
        /// Becomes true once Refresh has stored non-empty router info.
        /// </summary>
        public bool IsDanteEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (string.IsNullOrEmpty(this.RouterInfo) == false);
            }
        }
        
        public string Name
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_name;
                }
            }
        }
        
        public string DefaultName
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_defaultName;
                }
            }
        }
        
        public unsafe BrowseTypes AvailableBrowseTypesOnAllNetworks
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    // The handle is cast straight to the native struct pointer. After Invalidate
                    // it is zero, so this check returns the default instead of calling native
                    // code.
                    db_browse_device* p_db_browse_device = ((db_browse_device*)(this.m_dapiResourceId.ToPointer()));
                    if ((p_db_browse_device == null))
                    {
                        return default(BrowseTypes);
                    }
                    return ((BrowseTypes)(db_browse_device_get_browse_types(p_db_browse_device)));
                }
            }
        }
        
        public unsafe Version ArcpVersion
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    db_browse_device* p_db_browse_device = ((db_browse_device*)(this.m_dapiResourceId.ToPointer()));
                    if ((p_db_browse_device == null))
                    {
                        return Version.Null;
                    }
                    // The native getter may return a null pointer, which gives Version.Null.
                    // Otherwise the version is read through the pointer while the lock is held.
                    dante_version* p_vers = db_browse_device_get_arcp_version(p_db_browse_device);
                    if ((p_vers != null))
                    {
                        return new Version(*p_vers);
                    }
                    return Version.Null;
                }
            }
        }
        
        public unsafe Version ArcpMinVersion
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    db_browse_device* p_db_browse_device = ((db_browse_device*)(this.m_dapiResourceId.ToPointer()));
                    if ((p_db_browse_device == null))
                    {
                        return Version.Null;
                    }
                    dante_version* p_vers = db_browse_device_get_arcp_min_version(p_db_browse_device);
                    if ((p_vers != null))
                    {
                        return new Version(*p_vers);
                    }
                    return Version.Null;
                }
            }
        }
        
        public string RouterInfo
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_routerInfo;
                }
            }
        }
        
        public unsafe Version RouterVersion
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    db_browse_device* p_db_browse_device = ((db_browse_device*)(this.m_dapiResourceId.ToPointer()));
                    if ((p_db_browse_device == null))
                    {
                        return Version.Null;
                    }
                    dante_version* p_vers = db_browse_device_get_router_version(p_db_browse_device);
                    if ((p_vers != null))
                    {
                        return new Version(*p_vers);
                    }
                    return Version.Null;
                }
            }
        }
        
        public InstanceId DanteInstanceId
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_danteInstanceId;
                }
            }
        }
        
        public Id64 ConMonVendorId
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_conMonVendorId;
                }
            }
        }
        
        public Id64 ManufacturerId
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_manufacturerId;
                }
            }
        }
        
        public string ManufacturerIdCharsAsString
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_manufacturerIdCharsAsString;
                }
            }
        }
        
        public Id64 ModelId
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    return this.m_modelId;
                }
            }
        }
        
        /// <summary>
        /// This and UpgradeModeVersion read the value live from the native handle on each call and
        /// return 0 when there is no handle.
        /// </summary>
        public unsafe ushort SafeModeVersion
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    db_browse_device* p_db_browse_device = ((db_browse_device*)(this.m_dapiResourceId.ToPointer()));
                    if ((p_db_browse_device == null))
                    {
                        return 0;
                    }
                    return db_browse_device_get_safe_mode_version(p_db_browse_device);
                }
            }
        }
        
        public unsafe ushort UpgradeModeVersion
        {
            get
            {
                lock (this.m_dapiResourceIdLock)
                {
                    db_browse_device* p_db_browse_device = ((db_browse_device*)(this.m_dapiResourceId.ToPointer()));
                    if ((p_db_browse_device == null))
                    {
                        return 0;
                    }
                    return db_browse_device_get_upgrade_mode_version(p_db_browse_device);
                }
            }
        }
        
        /// <summary>
        /// Asks the native layer to reconfirm this device, passing a fixed 0 and includeChildren as
        /// 1 or 0, and returns its status code. With no handle it returns 5 without a native call.
        /// </summary>
        public unsafe uint Reconfirm([MarshalAs(UnmanagedType.U1)] bool includeChildren)
        {
            lock (this.m_dapiResourceIdLock)
            {
                db_browse_device* p_db_browse_device = ((db_browse_device*)(this.m_dapiResourceId.ToPointer()));
                if ((p_db_browse_device == null))
                {
                    return 5U;
                }
                return db_browse_device_reconfirm(p_db_browse_device, 0U, ((uint)((includeChildren ? 1 : 0))));
            }
        }
        
        /// <summary>
        /// Produces text such as "Device [node][device id][name][default name][in contact]". The
        /// instance id part becomes "DII null" or "DDI null" when missing, and invalidated takes
        /// precedence over lost contact.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder;
            lock (this.m_dapiResourceIdLock)
            {
                strBuilder = new StringBuilder();
                strBuilder.Append("Device [").Append(this.NetworkNodeId).Append("][");
                if ((this.DanteInstanceId == null))
                {
                    strBuilder.Append("DII null");
                }
				else if ((this.DanteInstanceId.DanteDeviceId == null))
				{
					strBuilder.Append("DDI null");
				}
				else
				{
					strBuilder.Append(this.DanteInstanceId.DanteDeviceId);
				}
				strBuilder.Append("][").Append(this.Name).Append("][").Append(this.DefaultName).Append("]");
                if (this.IsInvalidated)
                {
                    strBuilder.Append("[invalidated]");
                }
                else if (this.m_lostContact)
                {
                    strBuilder.Append("[lost contact]");
                }
                else
                {
                    strBuilder.Append("[in contact]");
                }
                return strBuilder.ToString();
            }
        }
        
        /// <summary>
        /// Deregisters the old key before registering the new one, all under the Device lock, so
        /// Instances never maps two handles to this Device. Refresh then takes the same lock again,
        /// which Monitor allows on the same thread.
        /// </summary>
        private void ReplaceDapiResourceId(IntPtr newDapiResourceId)
        {
            lock (this.m_dapiResourceIdLock)
            {
                Device.Instances.Deregister(this.m_dapiResourceId);
                this.m_dapiResourceId = newDapiResourceId;
                Device.Instances.Register(this.m_dapiResourceId, this);
                this.Refresh();
            }
        }
        
        internal IntPtr DapiResourceId
        {
            get
            {
                return this.m_dapiResourceId;
            }
        }
        
        /// <summary>
        /// Precondition: the Device is invalidated and is present in InvalidatedInstances. Either
        /// failure throws InvalidOperationException before the handle changes.
        /// </summary>
        internal void Revalidate(IntPtr newDapiResourceId)
        {
            if ((this.IsInvalidated == false))
            {
                throw new InvalidOperationException("Device has not been invalidated.");
            }
            bool categoryInstanceValue = Device.InvalidatedInstances.Remove(this);
            if ((categoryInstanceValue == false))
            {
                throw new InvalidOperationException("Device has been invalidated but is not in the list of invalidated devices.");
            }
            this.ReplaceDapiResourceId(newDapiResourceId);
        }
        
        /// <summary>
        /// Does nothing for a Device that is already invalid. Otherwise it adds the Device to
        /// InvalidatedInstances, removes its key from Instances and zeroes the handle, which makes
        /// IsInvalidated true.
        /// </summary>
        internal override void Invalidate()
        {
            lock (this.m_dapiResourceIdLock)
            {
                if ((this.DapiResourceIdIsValid == false))
                {
                    return;
                }
                Device.InvalidatedInstances.Add(this);
                if ((Device.Instances.Deregister(this.m_dapiResourceId) == false))
                {
                    throw new System.ApplicationException("Device has been invalidated but deregistration failed.");
                }
                this.m_dapiResourceId = IntPtr.Zero;
            }
        }
        
        /// <summary>
        /// Does nothing without a valid handle. If the instance id can no longer be read but was
        /// read before, it only sets lost contact and keeps every earlier cached value. A null
        /// instance id on a first refresh is stored and the device is treated as in contact. Ids
        /// are read once, router info is read until it is non-empty, and names are re-read on every
        /// call.
        /// </summary>
        internal override unsafe void Refresh()
        {
            lock (this.m_dapiResourceIdLock)
            {
                if ((this.DapiResourceIdIsValid == false))
                {
                    return;
                }
                this.m_lastRefreshTime = System.DateTime.Now;
                InstanceId dii = DeviceInstanceId(this.m_dapiResourceId);
                if (((dii == null) 
                            && (this.m_danteInstanceId != null)))
                {
                    this.m_lostContact = true;
                    return;
                }
                this.m_danteInstanceId = dii;
                this.m_lostContact = false;
                // Once the manufacturer id is set it is never read again, so later refreshes keep
                // the first value.
                if ((this.m_manufacturerId == null))
                {
                    IntPtr manIdPtr = this.m_dapiResourceId;
                    db_browse_device* p_db_browse_device = ((db_browse_device*)(manIdPtr.ToPointer()));
                    if ((p_db_browse_device != null))
                    {
                        dante_id64* p_Chars = db_browse_device_get_manufacturer_id(p_db_browse_device);
                        if ((p_Chars != null))
                        {
                            this.m_manufacturerId = new Id64(((byte*)(p_Chars)));
                            // The manufacturer id bytes are also read as a null-terminated string.
                            // Reading stops at the first zero byte or at the end of the id.
                            sbyte* p_IdChars = ((sbyte*)(p_Chars));
                            // For id bytes 'A','B',0,… the string is "AB". With no zero byte, all
                            // sizeof(dante_id64) bytes are used.
                            int idLength = 0;
                            while (((idLength < sizeof(dante_id64)) 
                                        && (p_IdChars[idLength] != 0)))
                            {
                                idLength = (idLength + 1);
                            }
                            this.m_manufacturerIdCharsAsString = new string(p_IdChars, 0, idLength);
                        }
                    }
                }
                if ((this.m_modelId == null))
                {
                    this.m_modelId = DeviceModelId(this.m_dapiResourceId);
                }
                if ((this.m_conMonVendorId == null))
                {
                    this.m_conMonVendorId = DeviceConMonVendorId(this.m_dapiResourceId);
                }
                // Retried on every refresh while the value is still null or empty.
                if (string.IsNullOrEmpty(this.m_routerInfo))
                {
                    this.m_routerInfo = DeviceRouterInfo(this.m_dapiResourceId);
                }
                // Re-read each time, so a device rename shows in Name after the next Refresh.
                this.m_name = DeviceName(this.m_dapiResourceId);
                this.m_defaultName = DeviceDefaultName(this.m_dapiResourceId);
            }
        }
        
        /// <summary>
        /// Registered Devices keyed by their current native handle.
        /// </summary>
        internal static InstanceRegistry Instances = new InstanceRegistry();
        
        /// <summary>
        /// Devices whose handle Invalidate cleared, kept so that RevalidateOrBuild can give a
        /// returning device its old object.
        /// </summary>
        private static List<Device> InvalidatedInstances = new List<Device>();
    }
}
