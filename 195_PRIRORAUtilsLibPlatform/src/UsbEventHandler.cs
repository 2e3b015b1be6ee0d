/*
 * Watches WMI for USB controller-device associations being created or deleted, and hands each
 * event to caller-supplied handlers. AddUSBHandler starts one attach watcher and one detach
 * watcher per handler and stores the pair keyed by the delegate; RemoveUSBHandler stops both. A
 * handler receives both kinds of event and uses GetEventType, GetDeviceId and GetVidPid to
 * classify and parse them. GetUsbHidDeviceIds separately lists present Plug and Play devices whose
 * IDs start with HID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;

namespace PRIRORA.UtilsLib.Platform
{
    public class UsbEventHandler : Singleton<UsbEventHandler>
    {
        /// <summary>
        /// Same signature as EventArrivedEventHandler, so each handler can be wrapped directly as a
        /// watcher's EventArrived callback.
        /// </summary>
        public delegate void UsbHandler(object sender, EventArrivedEventArgs e);
        private static readonly TraceSource m_TraceSource = new TraceSource("UsbEventHandler");
        /// <summary>
        /// Keyed by the delegate itself, so removal needs a delegate equal to the one added, with
        /// the same method and target.
        /// </summary>
        private readonly Dictionary<UsbHandler, Handlers> m_Handlers = new Dictionary<UsbHandler, Handlers>();

        #region Search constants

        private const string ATTACH_EVENT = "__InstanceCreationEvent";
        private const string DETACH_EVENT = "__InstanceDeletionEvent";
        private const string SCOPE = "root\\CIMV2";
        /// <summary>
        /// WQL class names are case-insensitive, so this matches Win32_USBControllerDevice, whose
        /// instances link a USB controller (Antecedent) to a device (Dependent).
        /// </summary>
        private const string CONDITION = "TargetInstance ISA 'Win32_USBControllerdevice'";

        #endregion

        public enum eEventType
        {
            Attach,
            Detach,
            Unknown
        };

        public UsbEventHandler()
        {
        }
        
        public void AddUSBHandler(UsbHandler handle)
        {
            PriroraAssert.Assert(handle != null);

            var handlers = new Handlers(SetupAttachWatcher(handle), SetupDetachWatcher(handle));
            // Dictionary.Add throws ArgumentException if the same delegate is registered twice.
            m_Handlers.Add(handle, handlers);
        }

        public void RemoveUSBHandler(UsbHandler handle)
        {
            PriroraAssert.Assert(handle != null);

            if (m_Handlers.ContainsKey(handle))
            {
                var handlers = m_Handlers[handle];
                handlers.AttEventWatcher.Stop();
                handlers.DetEventWatcher.Stop();
                m_Handlers.Remove(handle);
            }
        }


        static private List<string> GetPortStrings()
        {
            ManagementObjectCollection results = null;
            var stringList = new List<string>();

            try
            {
                // Enumerates every Plug and Play entity on the machine, not only USB ones; the
                // filtering happens in GetUsbHidDeviceIds.
                using (var searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity"))
                {
                    results = searcher.Get();
                }

                foreach (var res in results)
                {
                    var name = (string)res.GetPropertyValue("DeviceID");
                    if (!string.IsNullOrEmpty(name))
                    {
                        stringList.Add(name);
                    }
                }
            }
            finally
            {
                // The collection is disposed even if reading a property throws; the exception
                // still propagates to the caller.
                if (results != null)
                {
                    results.Dispose();
                }
            }

            return stringList;
        }

        public static List<string> GetUsbHidDeviceIds()
        {
            // Keeps IDs beginning with HID and drops, for example, those beginning USB, then sorts
            // them with the default string comparer.
            return GetPortStrings().Where(s => s.StartsWith("HID")).OrderBy(s => s).ToList();
        }

        private static ManagementEventWatcher SetupAttachWatcher(UsbHandler handler)
        {
            ManagementEventWatcher watchAttach = null;

            try
            {
                var scope = new ManagementScope(SCOPE);
                scope.Options.EnablePrivileges = true;
                // WithinInterval makes WMI poll every 3 seconds, so an attach may be reported up
                // to about that long after it happens.
                var queryAttach = new WqlEventQuery
                {
                    EventClassName = ATTACH_EVENT,
                    WithinInterval = new TimeSpan(0, 0, 3),
                    Condition = CONDITION
                };
                watchAttach = new ManagementEventWatcher(scope, queryAttach);
                watchAttach.EventArrived += new EventArrivedEventHandler(handler);
                watchAttach.Start();
            }
            catch (Exception ex)
            {
                // The error is only traced; the returned watcher may be null, and AddUSBHandler
                // sees no exception.
                m_TraceSource.TraceEvent(TraceEventType.Error, 0, "Exception: {0}", new object[] { ex.Message });

                if (watchAttach != null)
                {
                    watchAttach.Stop();
                }
            }

            return watchAttach;
        }

        private static ManagementEventWatcher SetupDetachWatcher(UsbHandler handler)
        {
            ManagementEventWatcher watchDetach = null;

            try
            {
                var scope = new ManagementScope(SCOPE);
                scope.Options.EnablePrivileges = true;

                var queryDetach = new WqlEventQuery
                {
                    EventClassName = DETACH_EVENT,
                    WithinInterval = new TimeSpan(0, 0, 3),
                    Condition = CONDITION
                };
                watchDetach = new ManagementEventWatcher(scope, queryDetach);
                // Mirrors the attach watcher except for the event class, so one handler receives
                // both kinds of event.
                watchDetach.EventArrived += new EventArrivedEventHandler(handler);
                watchDetach.Start();
            }
            catch (Exception ex)
            {
                m_TraceSource.TraceEvent(TraceEventType.Error, 0, "Exception: {0}", new object[] { ex.Message });

                if (watchDetach != null)
                {
                    watchDetach.Stop();
                }
            }

            return watchDetach;
        }

        public string GetDeviceId(EventArrivedEventArgs e)
        {
            PriroraAssert.Assert(e != null);

            // For intrinsic instance events, TargetInstance holds the created or deleted
            // Win32_USBControllerDevice object.
            var ti = e.NewEvent.Properties["TargetInstance"].Value as ManagementBaseObject;

            if (ti == null)
            {
                return null;
            }

            // Dependent is the WMI object path of the device, ending in its DeviceID key in
            // quotes.
            var ss = ti.Properties["Dependent"].Value.ToString();

            var i = ss.IndexOf("DeviceID=", StringComparison.Ordinal);
            if (i < 0)
            {
                m_TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to get USB Device ID");
                return "Not found";
            }

            // Takes everything after DeviceID= and trims the surrounding quotes; nothing is
            // unescaped, so any doubled backslashes in the path stay in the result.
            return ss.Substring(i + "DeviceID=".Length).Trim('"');
        }

        public void GetVidPid(EventArrivedEventArgs e, out int vid, out int pid)
        {
            PriroraAssert.Assert(e != null);

            // This may be null or "Not found"; a null ID makes IndexOf throw, and the catch turns
            // that into zeros.
            var deviceId = GetDeviceId(e);

            try
            {
                var i = deviceId.IndexOf("VID_", StringComparison.Ordinal);
                var j = deviceId.IndexOf("PID_", StringComparison.Ordinal);

                if (i < 0 | j < 0)
                {
                    vid = pid = 0;
                    return;
                }

                // Reads exactly four hex digits after each prefix: for VID_046D&PID_C52B, vid is
                // 0x046D = 1133 and pid is 0xC52B = 50475. Too few digits or non-hex characters
                // throw, which yields zeros.
                vid = int.Parse(deviceId.Substring(i + "VID_".Length, 4), NumberStyles.HexNumber);
                pid = int.Parse(deviceId.Substring(j + "PID_".Length, 4), NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                vid = pid = 0;
            }
        }

        public eEventType GetEventType(EventArrivedEventArgs e)
        {
            PriroraAssert.Assert(e != null);

            eEventType ret;
            // __CLASS names the event class the watcher subscribed to, so it matches one of the
            // two constants.
            var eventType = e.NewEvent.SystemProperties["__CLASS"].Value.ToString();
            switch (eventType)
            {
                case ATTACH_EVENT:
                    ret = eEventType.Attach;
                    break;

                case DETACH_EVENT:
                    ret = eEventType.Detach;
                    break;

                default:
                    ret = eEventType.Unknown;
                    break;
            }

            return ret;
        }

        #region Private classes
        /// <summary>
        /// Pairs the two watchers started for one handler, so that RemoveUSBHandler can stop both.
        /// </summary>
        private class Handlers
        {
            private readonly ManagementEventWatcher m_DetachWatcher;
            private readonly ManagementEventWatcher m_AttachWatcher;

            public Handlers(ManagementEventWatcher attachWatcher, ManagementEventWatcher detachWatcher)
            {
                m_DetachWatcher = detachWatcher;
                m_AttachWatcher = attachWatcher;
            }

            public ManagementEventWatcher AttEventWatcher
            {
                get { return m_AttachWatcher; }
            }

            public ManagementEventWatcher DetEventWatcher
            {
                get { return m_DetachWatcher; }
            }
        }
        #endregion
    }
}
