using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Reads and changes one adapter through WMI: its Win32_NetworkAdapter (hardware) and
    /// Win32_NetworkAdapterConfiguration (IP settings) objects, found by the adapter GUID.
    /// The WMI methods return 0 on success and 1 when a reboot is needed; both count as done.
    /// </summary>
    public class AdapterWmiConfig
    {
        private readonly string m_uniqueIdentifier;
        private readonly string m_guidStr;
        private readonly SeverityTraceSource m_trace;

        public AdapterWmiConfig(string uniqueIdentifier, string guidStr, SeverityTraceSource trace)
        {
            m_uniqueIdentifier = uniqueIdentifier;
            m_guidStr = guidStr;
            m_trace = trace;
        }

        public bool IsRestarting { get; private set; }

        private string HardwareQuery => "SELECT * FROM Win32_NetworkAdapter WHERE GUID=\"" + m_guidStr + "\"";
        private string ConfigQuery => "SELECT * FROM Win32_NetworkAdapterConfiguration WHERE SettingID=\"" + m_guidStr + "\"";

        public ManagementObject GetHardwareManagementObjectClone()
        {
            return GetFirstObject(HardwareQuery);
        }

        public HwSettings GetHwSettings(ManagementObject hardwareObject = null)
        {
            var mob = hardwareObject ?? GetHardwareManagementObjectClone();
            if (mob == null)
            {
                return new HwSettings { ConfigManagerErrCode = ConfigManagerErrorCode.InvalidOrError };
            }
            return new HwSettings
            {
                NetConnectionId = AdapterWmiUtils.GetNetConnectionIDName(mob),
                Description = mob["Description"] as string,
                PnpDeviceId = mob["PNPDeviceID"] as string,
                MacAddress = AdapterWmiUtils.GetMacAddress(mob),
                Enabled = mob["NetEnabled"] is bool enabled && enabled,
                MediaConnectionStatus = Convert.ToInt32(mob["NetConnectionStatus"] ?? 0),
                ConfigManagerErrCode = ToConfigManagerErrorCode(mob["ConfigManagerErrorCode"]),
                Availability = (DeviceAvailablity)Convert.ToInt32(mob["Availability"] ?? 0),
                LastErrorCode = Convert.ToUInt32(mob["LastErrorCode"] ?? 0u),
                ErrorDescription = mob["ErrorDescription"] as string
            };
        }

        public ConfigManagerErrorCode GetConfigManagerErrorCode()
        {
            var mob = GetHardwareManagementObjectClone();
            return mob == null ? ConfigManagerErrorCode.InvalidOrError : ToConfigManagerErrorCode(mob["ConfigManagerErrorCode"]);
        }

        public void SetAdapterEnabled(bool enabled)
        {
            var mob = GetHardwareManagementObjectClone();
            if (mob == null)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "SetAdapterEnabled: adapter {0} not found", m_uniqueIdentifier);
                return;
            }
            var result = mob.InvokeMethod(enabled ? "Enable" : "Disable", null);
            m_trace.TraceEvent(TraceEventType.Information, 0, "SetAdapterEnabled({0}) for {1} returned {2}", enabled, m_uniqueIdentifier, result);
        }

        /// <summary>
        /// Disables and re-enables the adapter so that new settings take effect.
        /// </summary>
        public void Restart()
        {
            IsRestarting = true;
            try
            {
                SetAdapterEnabled(false);
                SetAdapterEnabled(true);
            }
            finally
            {
                IsRestarting = false;
            }
        }

        public bool SetDhcpMode()
        {
            return InvokeConfigMethod("EnableDHCP", null);
        }

        /// <summary>
        /// A null address or mask keeps the adapter's current one.
        /// </summary>
        public bool SetFixedMode(string ipAddress, string netMask)
        {
            var mob = GetFirstObject(ConfigQuery);
            if (mob == null)
            {
                return false;
            }
            ipAddress = ipAddress ?? (mob["IPAddress"] as string[])?.FirstOrDefault();
            netMask = netMask ?? (mob["IPSubnet"] as string[])?.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(ipAddress) || string.IsNullOrWhiteSpace(netMask))
            {
                return false;
            }
            return InvokeConfigMethod("EnableStatic", new object[] { new[] { ipAddress }, new[] { netMask } });
        }

        public bool SetFixedGateway(string gatewayAddr)
        {
            return InvokeConfigMethod("SetGateways", new object[] { new[] { gatewayAddr }, new ushort[] { 1 } });
        }

        public bool SetFixedDns(string[] dnsAddrs)
        {
            return InvokeConfigMethod("SetDNSServerSearchOrder", new object[] { dnsAddrs });
        }

        public uint GetIpConnectionMetric()
        {
            return AdapterWmiUtils.GetIPConnectionMetric(GetFirstObject(ConfigQuery));
        }

        public bool SetIpConnectionMetric(uint metric)
        {
            return InvokeConfigMethod("SetIPConnectionMetric", new object[] { metric });
        }

        public void WriteWmiHarwareInfoToConsole()
        {
            WriteObjectToConsole(GetHardwareManagementObjectClone());
        }

        public void WriteWmiConfigInfoToConsole()
        {
            WriteObjectToConsole(GetFirstObject(ConfigQuery));
        }

        private static ConfigManagerErrorCode ToConfigManagerErrorCode(object value)
        {
            return value == null ? ConfigManagerErrorCode.InvalidOrError : (ConfigManagerErrorCode)Convert.ToInt32(value);
        }

        private bool InvokeConfigMethod(string methodName, object[] args)
        {
            var mob = GetFirstObject(ConfigQuery);
            if (mob == null)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "{0}: configuration of adapter {1} not found", methodName, m_uniqueIdentifier);
                return false;
            }
            var result = Convert.ToUInt32(mob.InvokeMethod(methodName, args));
            m_trace.TraceEvent(TraceEventType.Information, 0, "{0} for {1} returned {2}", methodName, m_uniqueIdentifier, result);
            return result == 0 || result == 1;
        }

        private ManagementObject GetFirstObject(string query)
        {
            using (var wmiQuery = new WmiQuery(query, m_trace))
            {
                wmiQuery.Run();
                var mob = wmiQuery.NumResults == 0 ? null : wmiQuery.Objects.Cast<ManagementObject>().FirstOrDefault();
                return mob?.Clone() as ManagementObject;
            }
        }

        private static void WriteObjectToConsole(ManagementObject mob)
        {
            if (mob == null)
            {
                Console.WriteLine("No WMI object");
                return;
            }
            foreach (var property in mob.Properties)
            {
                Console.WriteLine("{0,-30}: {1}", property.Name, property.Value is Array array ? string.Join(" ", array.Cast<object>()) : property.Value);
            }
        }
    }
}
