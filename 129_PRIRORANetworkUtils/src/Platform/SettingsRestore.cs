/*
 * Restores an adapter's saved IP configuration after startup and then keeps the saved copy
 * current. TryRestore stores the AdapterConfig, creates a SettingsRestoreUtils for its identifier
 * and connection name, and starts one background thread that waits until the adapter is available,
 * IP-enabled and connected. That thread snapshots the current settings and loads the saved
 * memento. If none loads, it saves the current settings; otherwise it re-applies saved DHCP,
 * address, gateway and DNS values that differ. Then it subscribes to IpSettingsChanged, and each
 * later event saves the new settings when hardware state, a difference from the last save and
 * address validity allow. m_lock serializes the restore pass with these handlers.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform {
  public class SettingsRestore {
    private AdapterConfig m_config;
    private SettingsRestoreUtils m_utils;
    private IpSettings m_currentIpSettings;
    /// <summary>
    /// Last memento loaded or written; SettingsChangedFromSaved compares against it to skip saves
    /// that change nothing.
    /// </summary>
    private SettingsRestoreUtils.Memento m_lastFileMemento;
    private Thread m_checkAndRestoreThread;
    private const string ApipaIpAddressRoot="169.254.";

    public SettingsRestore() {}
    private static readonly SeverityTraceSource s_trace=new SeverityTraceSource("SettingsRestore",SourceLevels.Information);
    private readonly object m_lock=new object();

    public void TryRestore(AdapterConfig ac) {
      // m_utils is replaced before the lock is taken; a second call also replaces m_config, but
      // StartCheckAndRestoreThread starts no new thread.
      m_utils=new SettingsRestoreUtils(ac.UniqueIdentifier,ac.ConnectionName);
      lock(m_lock) {
        RestoreAttempted=true;
        m_config=ac;
        StartCheckAndRestoreThread();
      }
    }

    public bool RestoreAttempted {get; private set;}
    public bool SettingsWereRestored {get; private set;}

    private void CheckAndRestoreAdapterSettings() {
      m_lastFileMemento=m_utils.LoadIpSettings();
      if(m_lastFileMemento!=null) {
        s_trace.TraceEvent(TraceEventType.Information,0,"CheckAndRestoreAdapterSettings called for {0}",m_config.ConnectionName);
        RestoreFromAnyChangedSettings(m_lastFileMemento);
        CheckForAdapterNameChange(m_lastFileMemento);
      } else {
        s_trace.TraceEvent(TraceEventType.Warning,0,"CheckAndRestoreAdapterSettings: no saved settings for {0} ({1})",m_config.UniqueIdentifier,m_config.ConnectionName);
        // The memento field stays null on this path, so the first change event counts as changed
        // from saved.
        m_utils.SaveIpSettings(m_config.CurrentIpSettings);
      }
    }

    private void RestoreFromAnyChangedSettings(SettingsRestoreUtils.Memento settingsMemento) {
      // If the saved settings say we are in DHCP mode, but we are not, restore DHCP mode
      if(settingsMemento.DhcpMode&&m_currentIpSettings.StaticMode()) {
        RestoreDhcpMode();
        return;
      }
      // A saved static configuration runs every check on its own, so, for example, only the
      // gateway is rewritten when address and DNS already match.
      if(!settingsMemento.DhcpMode) {
        CheckForIpAddressChange(settingsMemento);
        CheckForGatewayChange(settingsMemento);
        CheckForDnsChange(settingsMemento);
      }
    }

    private void RestoreDhcpMode() {
      s_trace.TraceEvent(TraceEventType.Information,0,"RestoreDhcpMode setting DHCP mode for {0} ({1})",m_config.UniqueIdentifier,m_config.ConnectionName);
      m_config.SetDhcpMode();
      SettingsWereRestored=true;
    }

    private void CheckForIpAddressChange(SettingsRestoreUtils.Memento settingsMemento) {
      // The current value compared is UnvalidatedIpAddress, not IpAddr, and the saved address and
      // mask must both pass IpAddressUtils checks before SetFixedMode runs.
      if(!Equals(m_currentIpSettings.UnvalidatedIpAddress,settingsMemento.IpAddress)&&IpAddressUtils.IsLegalAdapterIpv4Address(settingsMemento.IpAddress)
      &&IpAddressUtils.ValidIpv4String(settingsMemento.NetMask)) {
        s_trace.TraceEvent(TraceEventType.Information,0,"CheckForIpAddressChange updating static IP for {0} ({1}) with \"{2} {3}\"",m_config.UniqueIdentifier,m_config.ConnectionName,
          settingsMemento.IpAddress,settingsMemento.NetMask);
        m_config.SetFixedMode(settingsMemento.IpAddress,settingsMemento.NetMask);
        SettingsWereRestored=true;
      }
    }

    private void CheckForGatewayChange(SettingsRestoreUtils.Memento settingsMemento) {
      if(IpAddressUtils.ValidIpv4String(settingsMemento.GatewayAddress)&&!settingsMemento.GatewayAddress.Equals(m_currentIpSettings.Gateway)) {
        s_trace.TraceEvent(TraceEventType.Information,0,"CheckForGatewayChange setting Gateway for {0} ({1}) with \"{2}\"",m_config.UniqueIdentifier,m_config.ConnectionName,settingsMemento.GatewayAddress);
        if(settingsMemento.GatewayAddress.Equals(IPAddress.Any.ToString())) {
          m_config.SetFixedGateway(settingsMemento.IpAddress);
        } else {
          m_config.SetFixedGateway(settingsMemento.GatewayAddress);
        }

        SettingsWereRestored=true;
      }
    }

    private void CheckForDnsChange(SettingsRestoreUtils.Memento settingsMemento) {
      if(!Equals(settingsMemento.DnsAddresses,m_currentIpSettings.DnsAddrs)&&!string.IsNullOrWhiteSpace(settingsMemento.DnsAddresses)) {
        s_trace.TraceEvent(TraceEventType.Information,0,"CheckForDnsChange setting DNS for {0} ({1}) with \"{2}\"",m_config.UniqueIdentifier,m_config.ConnectionName,settingsMemento.DnsAddresses);
        // Saved DNS servers are one space-separated string split into one entry per server; a
        // blank saved string never reaches here.
        m_config.SetFixedDns(settingsMemento.DnsAddresses.Split(' '),true);
        SettingsWereRestored=true;
      }
    }

    private void CheckForAdapterNameChange(SettingsRestoreUtils.Memento settingsMemento) {
      if(!Equals(settingsMemento.ConnectionName,m_config.ConnectionName)) {
        s_trace.TraceEvent(TraceEventType.Information,0,"CheckForAdapterNameChange: re-saving as the connection name for adapter "+m_config.UniqueIdentifier+" ("+m_config.ConnectionName
          +") has changed from \""+m_lastFileMemento.ConnectionName+"\" to \""+m_config.ConnectionName+"\" since last settings save.");
        // Runs after the restore checks, so SettingsWereRestored reflects this pass; only an
        // adapter left unchanged is re-saved here to record its new connection name.
        if(!SettingsWereRestored) {
          m_utils.SaveIpSettings(m_config.CurrentIpSettings);
        }
      }
    }

    private void OnIpSettingsChanged(object sender,IpSettingsChangeEventArgs e) {
      // The handler runs on whichever thread raises the event; the lock keeps it from overlapping
      // the restore pass or another event.
      lock(m_lock) {
        if(SaveIpSettingsNeeded(e)) {
          s_trace.TraceEvent(TraceEventType.Information,0,"OnIpSettingsChanged: saving new IP settings {0}",e.NewIpSettings);
          m_lastFileMemento=m_utils.SaveIpSettings(e.NewIpSettings);
        }
      }
    }

    private bool SaveIpSettingsNeeded(IpSettingsChangeEventArgs e) {
      var hwSettings=m_config.CurrentHwSettings;
      s_trace.TraceEvent(TraceEventType.Information,0,"SaveIpSettingsNeeded called: hw settings {0}\n IP settings {1}",hwSettings,e.NewIpSettings);
      // && evaluates left to right and stops early, so SettingsChangedFromSaved and its trace run
      // only for an enabled, connected adapter, and validation only when settings differ.
      var result=hwSettings.Enabled&&hwSettings.BoolMediaConnectionStatus&&
      SettingsChangedFromSaved(e.NewIpSettings)&&ValidIpAddressInformation(e.NewIpSettings);
      return result;
    }

    private bool SettingsChangedFromSaved(IpSettings newIpSettings) {
      var result=false;
      // Cases: no memento gives true; new DHCP is a change only if the saved mode was static; new
      // static against saved DHCP is a change; static against static compares address, mask, DNS
      // and gateway strings exactly.
      if(m_lastFileMemento!=null) {
        if(newIpSettings.DhcpMode) {
          result=!m_lastFileMemento.DhcpMode;
        } else {
          if(m_lastFileMemento.DhcpMode) {
            result=true;
          } else {
            result=newIpSettings.IpAddr!=m_lastFileMemento.IpAddress||newIpSettings.NetMask!=m_lastFileMemento.NetMask||
            newIpSettings.DnsAddrs!=m_lastFileMemento.DnsAddresses||newIpSettings.Gateway!=m_lastFileMemento.GatewayAddress;
          }
        }
      } else {
        result=true;
      }

      s_trace.TraceEvent(TraceEventType.Information,0,"SettingsChangedFromSaved returns {0}",result);
      return result;
    }

    private bool ValidIpAddressInformation(IpSettings settings) {
      if(settings.StaticMode()) {
        if(settings.HasMultipleIpAddresses) {
          s_trace.TraceEvent(TraceEventType.Warning,0,"ValidIpAddressInformation: not saving data for {0}({1}) as multiple address condition was detected.",
            m_config.UniqueIdentifier,m_config.ConnectionName);
          return false;
        }
        // An APIPA address only logs a warning; whether it is saved still depends on
        // IsLegalAdapterIpv4Address.
        if(settings.IpAddr.StartsWith(ApipaIpAddressRoot)) {
          s_trace.TraceEvent(TraceEventType.Warning,0,"ValidIpAddressInformation: an APIPA address {0} was detected for {1}({2})",settings.IpAddr,m_config.UniqueIdentifier,m_config.ConnectionName);
        }
        var validIpAddressInformation=IpAddressUtils.IsLegalAdapterIpv4Address(settings.IpAddr);
        if(!validIpAddressInformation) {
          s_trace.TraceEvent(TraceEventType.Warning,0,"ValidIpAddressInformation: not saving data for {0}({1}) as invalid address {2} was detected.",
            m_config.UniqueIdentifier,m_config.ConnectionName,settings.IpAddr);
        }
        return validIpAddressInformation;
      }
      // Settings that are not static are accepted even when several addresses exist.
      return true;
    }

    private void StartCheckAndRestoreThread() {
      if(m_checkAndRestoreThread!=null) {
        s_trace.TraceEvent(TraceEventType.Error,0,"Check and Restore thread already running");
        return;
      }
      m_checkAndRestoreThread=new Thread(DoCheckAndRestoreLoop) {Name="Check and Restore adapter settings",IsBackground=true,Priority=ThreadPriority.Normal};
      // Registered with ThreadManager before Start; as a background thread it does not keep the
      // process alive.
      ThreadManager.Add(m_checkAndRestoreThread);
      m_checkAndRestoreThread.Start();
    }

    private void DoCheckAndRestoreLoop() {
      try {
        var success=false;
        var checkAndRestoreInterval=10000;
        // Polls every 10 seconds until the adapter is available, IP-enabled and connected; after
        // an exception it waits the same interval before retrying.
        while(!success) {
          if(m_config.AvailableForUse&&m_config.IpEnabled&&m_config.MediaConnected) {
            try {
              lock(m_lock) {
                m_currentIpSettings=m_config.CurrentIpSettings;
                CheckAndRestoreAdapterSettings();
                // Subscribing only after a restore pass completes, inside the lock, means no
                // change event is handled before the saved settings are loaded and applied; a
                // throw earlier leaves it unsubscribed and the loop retries.
                m_config.IpSettingsChanged+=OnIpSettingsChanged;
              }

              s_trace.TraceEvent(TraceEventType.Information,0,"CheckAndRestoreAdapterSettings: attempt to restore {0}({1}) successful",m_config.UniqueIdentifier,m_config.ConnectionName);
              success=true;
            } catch(Exception ex) {
              s_trace.TraceEvent(TraceEventType.Error,0,"Adapter check and restore threw {0}",ex);
              Thread.Sleep(checkAndRestoreInterval);
            }
          } else {
            s_trace.TraceEvent(TraceEventType.Information,0,"CheckAndRestoreAdapterSettings: attempt to restore stopped for adapter {0}({1}) due to not having IP enabled",
              m_config.UniqueIdentifier,m_config.ConnectionName);
            Thread.Sleep(checkAndRestoreInterval);
          }
        }
      } catch(Exception ex) {
        s_trace.TraceEvent(TraceEventType.Error,0,"DoCheckAndRestoreLoop threw {0}",ex);
        // Errors escaping the loop end the thread and are rethrown only when
        // ProcessUtil.UnhandledExceptionsTerminateProcess is set.
        if(ProcessUtil.UnhandledExceptionsTerminateProcess) {
          throw;
        }
      }
    }
  }
}
