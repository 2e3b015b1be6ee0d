/*
 * Checks an adapter's device-manager error code and, when it is not Normal, restarts the device by
 * running an external tool found under Utils\Tools beside the executable. CheckAdapterAndRestart
 * looks the adapter up in the NetworkAdapters singleton, reads its ConfigManagerErrorCode, and
 * repeats restart, wait and recheck up to the requested count. Every restart goes through
 * RestartAdapter(string), which takes a shared lock without waiting, so only one restart runs at a
 * time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform {
  public static class ConfigDspAdapter {
    public const string LIVE_MAIN_DSP_IP_ADDR="198.51.100.1";
    public const string OWN_IP_ADDR="198.51.100.0";
    public const string OWN_SUB_NET_MASK="255.255.0.0";
    private static readonly SeverityTraceSource s_trace=new SeverityTraceSource("ConfigDspAdapter",SourceLevels.Information);

    public static bool CheckAdapterAndRestart(NetAdapterId id,int restartAttempts) {
      // Without embedded network hardware there is nothing to check, so the adapter is reported
      // healthy.
      if(!PRIRORA.TempestUtils.ProcessUtil.HasEmbeddedNetworkHardware) {
        return true;
      }
      var dspConfigErrorCode=ConfigManagerErrorCode.InvalidOrError;
      var adapterConfig=Singleton<NetworkAdapters>.Instance.GetAdapterConfig(id);
      if(adapterConfig!=null&&adapterConfig.HardwareDetected) {
        dspConfigErrorCode=adapterConfig.GetConfigManagerErrorCode();
      } else {
        s_trace.TraceEvent(TraceEventType.Error,0,"Dsp adapter '{0}' not found!",id);
        return false;
      }

      if(dspConfigErrorCode==ConfigManagerErrorCode.Normal) {
        return true;
      }
      s_trace.TraceEvent(TraceEventType.Error,0,"Dsp adapter error code: {0}",dspConfigErrorCode);
      // try to restart the adapter a set number of times before failing
      for(var i=0;i<restartAttempts;i++) {
        RestartAdapter(adapterConfig);

        Thread.Sleep(5000); // Sleep for 5 sec to let adapter restart/initialize before trying to check the current error code again.
        dspConfigErrorCode=adapterConfig.GetConfigManagerErrorCode();
        if(dspConfigErrorCode==ConfigManagerErrorCode.Normal) {
          return true;
        }
        s_trace.TraceEvent(TraceEventType.Error,0,"Dsp adapter error code: {0}",dspConfigErrorCode);
      }

      s_trace.TraceEvent(TraceEventType.Critical,0,"Dsp adapter is in an error state: {0}",dspConfigErrorCode);
      return false;
    }

    /// <summary>
    /// The string overload's result is ignored, so a restart refused because one is already running
    /// still leads the caller into its wait and recheck.
    /// </summary>
    private static void RestartAdapter(AdapterConfig config) {
      s_trace.TraceEvent(TraceEventType.Information,0,"RestartAdapter called for {0}",config.ConnectionName);
      RestartAdapter(config.PnpDeviceId);
    }

    private static readonly object s_restartInProgressLock=new object();

    public static bool RestartAdapter(string pnpDeviceId) {
      if(string.IsNullOrWhiteSpace(pnpDeviceId)) {
        s_trace.TraceEvent(TraceEventType.Error,0,"RestartAdapter: Failed to get pnp device id");
        return false;
      }

      // TryEnter does not block: a caller arriving while a restart runs gets false at once instead
      // of queuing.
      if(!Monitor.TryEnter(s_restartInProgressLock)) {
        s_trace.TraceEvent(TraceEventType.Warning,0,"RestartAdapter, cannot perform restart, there is one already in progress");
        return false;
      }

      try {
        // Drops the last backslash segment, e.g. A\B\C becomes A\B; the trailing * in the argument
        // then matches every device id under that prefix, and quotes are removed before the id
        // goes inside the quoted argument.
        pnpDeviceId=pnpDeviceId.Substring(0,pnpDeviceId.LastIndexOf("\\"));

        using(var proc=new Process()) {
          proc.StartInfo.FileName=Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName)+"\\Utils\\Tools\\devcon.exe";
          proc.StartInfo.Arguments="restart \""+pnpDeviceId.Replace("\"","")+"*\"";

          proc.StartInfo.UseShellExecute=true;
          proc.StartInfo.WindowStyle=ProcessWindowStyle.Hidden;
          proc.StartInfo.RedirectStandardOutput=false;
          proc.StartInfo.RedirectStandardError=false;

          s_trace.TraceEvent(TraceEventType.Information,0,"RestartAdapter: launching external devcon.exe process to restart adapter device '{0}'",pnpDeviceId);
          proc.Start();
          // Polls once a second with no timeout, so the call blocks for as long as the tool runs.
          while(!proc.HasExited) {
            Thread.Sleep(1000);
          }

          proc.Close();
        }
      } catch(Exception ex) {
        s_trace.TraceEvent(TraceEventType.Error,0,"Unhandled exception: {0}",ex);
      } finally {
        Monitor.Exit(s_restartInProgressLock);
      }

      return true;
    }
  }
}
