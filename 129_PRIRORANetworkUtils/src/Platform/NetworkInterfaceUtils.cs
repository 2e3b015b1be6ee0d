using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform {
  public class NetworkInterfaceUtils {
    private readonly object m_lock=new object();

    public NetworkInterfaceUtils() {}
    private static readonly Severity.SeverityTraceSource s_trace=new Severity.SeverityTraceSource("NetworkInterfaceUtils",SourceLevels.Warning);
    public IpSettings GetIpSettings(string guidStr) {
      var iface=GetInterface(guidStr);
      return iface==null?new IpSettings("0.0.0.0"):GetIpSettings(iface);
    }

    public IpSettings GetIpSettings(NetworkInterface iface) {
      try {
        // The lock belongs to the instance, so concurrent calls on the same object build their
        // snapshots one at a time.
        lock(m_lock) {
          var result=new IpSettings("0.0.0.0") {
            DhcpMode=iface.GetIPProperties().GetIPv4Properties().IsDhcpEnabled,
            DnsAddrs=GetDnsAddressesStr(iface),
            Gateway=GetGatewayAddressesStr(iface),
            HasAutomaticPrivateIpAddr=iface.GetIPProperties().GetIPv4Properties().IsAutomaticPrivateAddressingActive
          };

          SetIpAddressAndNetMask(result,iface);
          return result;
        }
      } catch(Exception ex) {
        s_trace.TraceEvent(TraceEventType.Error,0,"GetIpSettings threw {0}",ex);
      }
      return new IpSettings("0.0.0.0");
    }

    private void SetIpAddressAndNetMask(IpSettings settings,NetworkInterface iface) {
      var ipInfos=GetAllIpV4AddressInfo(iface).ToList();
      // IpEnabled is written either way, but address, mask and flags are filled only for an Up
      // interface and otherwise keep their constructed values.
      var enabled=ipInfos!=null&&iface.OperationalStatus==OperationalStatus.Up;
      if(enabled) {
        // Lists every IPv4 address whatever its detection state, so a Duplicate or Deprecated
        // address shows up here even though it can never become IpAddr.
        settings.UnvalidatedIpAddress=ipInfos.Select(i => i.Address).AsString(false,false," ");
        settings.HasMultipleIpAddresses=MultipleAddressesDetected(ipInfos);
        // Example: one Preferred and one Duplicate address give HasMultipleIpAddresses false,
        // since only one is valid, but HasIpAddressConflict true.
        settings.HasIpAddressConflict=CheckInvalidOrConflictingIpAddrs(ipInfos);
        if(settings.HasMultipleIpAddresses) {
          s_trace.TraceEvent(TraceEventType.Warning,0,"SetIpAddressAndNetMask interface '{0}' has multiple IP addresses assigned ({1})",iface.Name,settings.UnvalidatedIpAddress);
        }
        var ipInfo=GetFirstValidIpV4Info(ipInfos);
        // When no address is valid, IpAddr and NetMask keep whatever the IpSettings constructor
        // set.
        if(ipInfo!=null) {
          s_trace.TraceEvent(TraceEventType.Information,0,"SetIpAddressAndNetMask: got IP Addr={0} Mask={1} DupInfo={2} Transient={3} ValidTime={4}",
            ipInfo.Address,ipInfo.IPv4Mask,ipInfo.DuplicateAddressDetectionState,ipInfo.IsTransient,ipInfo.AddressValidLifetime);
          settings.IpAddr=ipInfo.Address.ToString();
          settings.NetMask=ipInfo.IPv4Mask.ToString();
        }
      }

      settings.IpEnabled=enabled;
    }

    private bool CheckInvalidOrConflictingIpAddrs(IEnumerable<UnicastIPAddressInformation> ipV4Infos) {
      var result=false;
      foreach(var info in ipV4Infos) {
        if(!HasValidAddressDetectionState(info)) {
          s_trace.TraceEvent(TraceEventType.Error,0,"HasInvalidOrConflictingIpAddrs Found invalid IP address {0} with state {1}",info.Address,info.DuplicateAddressDetectionState);
          result=true;
        }
      }

      return result;
    }

    private bool MultipleAddressesDetected(IEnumerable<UnicastIPAddressInformation> ipV4Infos) {
      return ipV4Infos.Count(HasValidAddressDetectionState)>1;
    }

    private UnicastIPAddressInformation GetFirstValidIpV4Info(IEnumerable<UnicastIPAddressInformation> ipV4Infos) {
      return ipV4Infos.FirstOrDefault(HasValidAddressDetectionState);
    }

    private bool HasValidAddressDetectionState(UnicastIPAddressInformation uIpA) {
      var validDupStates=new[] { DuplicateAddressDetectionState.Preferred,DuplicateAddressDetectionState.Tentative };
      var result=validDupStates.Contains(uIpA.DuplicateAddressDetectionState);
      return result;
    }

    private NetworkInterface GetInterface(string guidStr) {
      try {
        return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(i => i.Id==guidStr);
      } catch(Exception ex) {
        s_trace.TraceEvent(TraceEventType.Error,0,"GetInterface threw {0}",ex);
      }
      return null;
    }

    private IEnumerable<UnicastIPAddressInformation> GetAllIpV4AddressInfo(NetworkInterface iface) {
      // Only IPv4 unicast addresses are kept; IPv6 entries on the same interface are ignored here,
      // as they are in the DNS list.
      return iface.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily==AddressFamily.InterNetwork);
    }

    private string GetDnsAddressesStr(NetworkInterface iface) {
      var addrs=iface.GetIPProperties().DnsAddresses.Where(a => a.AddressFamily==AddressFamily.InterNetwork);
      var sb=new StringBuilder();
      foreach(var a in addrs) {
        sb.AppendFormat("{0} ",a.ToString());
      }

      return ValidatedAddressStr(sb.ToString());
    }

    private string GetGatewayAddressesStr(NetworkInterface iface) {
      // Unlike the DNS list, gateways are not filtered by address family, so IPv6 gateways appear
      // in the string too.
      var gateways=iface.GetIPProperties().GatewayAddresses;
      var sb=new StringBuilder();
      foreach(var a in gateways) {
        sb.AppendFormat("{0} ",a.Address.ToString());
      }

      return ValidatedAddressStr(sb.ToString());
    }

    private string ValidatedAddressStr(string ipAddressStr) {
      var result=ipAddressStr.Trim();
      return !string.IsNullOrWhiteSpace(result)?result:"0.0.0.0";
    }
  }
}
