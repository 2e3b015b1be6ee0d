using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace Project
{
  /// <summary>
  /// Decides per client whether the previous show file is restored after a restart, and tracks
  /// retry counts and the "Restoring" indicator file.
  /// </summary>
  class ClientRestoreInfo
  {
    /// <summary>
    /// After this many failed attempts a remote client is no longer restored.
    /// </summary>
    const int MaxRetries = 3;

    readonly string m_stagingRestoringDir = Path.Combine(SystemFilePaths.ProjectBackgroundDir, "Restoring");
    readonly FlagFile m_restoreIndicator = new FlagFile();
    static readonly SeverityTraceSource s_restoring = new SeverityTraceSource("ClientRestore", SourceLevels.Information);

    readonly ServerConnections m_restoreTracker = new ServerConnections();

    public ClientRestoreInfo()
    {
      // Wire the restore complete event
      m_restoreTracker.ActiveRestoreChanged += OnRestoreComplete;
    }

    /// <summary>
    /// Send notification of the completion event of the Async restore
    /// </summary>
    public event EventHandler BackupAvailable;

    /// <summary>
    /// Are we waiting for a copy restore to complete
    /// </summary>
    public bool CopyActivity => m_restoreTracker.ActiveRestoreInProgress;

    /// <summary>
    /// Should we try to restore data to this client (or are we already in the attempts because of other clients)
    /// </summary>
    public bool IsRestoreUnderway(ProxyClientDetails client)
    {
      // A non-zero attempt count means restore work is already under way for this client.
      return m_restoreTracker.GetRestoreCount(client.TagName) > 0;
    }

    /// <summary>
    /// Should we restore the venue (do we have data?)
    /// </summary>
    public bool ShouldRestore(ProxyClientDetails client, RestartSourceInfo parameters)
    {
      // Should we wait for the local audio to restore first?
      bool mainAudioCompletedFirst = StateChecksGoodToContinue(client);
      // Restore needs both saved data and passing state checks; if the checks fail, that reason is
      // logged in place of the missing-data reason.
      bool canRestore = parameters.ListDeployment && mainAudioCompletedFirst;

      // Log why we are not restoring
      if (!mainAudioCompletedFirst)
      {
        LogRestoreSkipped(client);
        return canRestore;
      }

      // Log a message if there is no backup data
      if (!parameters.ListDeployment)
      {
        ReportNotRestoring(client, parameters);
      }

      return canRestore;
    }

    /// <summary>
    /// Log a warning that we are not restoring data for some reason
    /// </summary>
    public void ReportNotRestoring(ProxyClientDetails client, RestartSourceInfo parameters)
    {
      // Message details
      string not = "Cannot";
      string detail = "the last load was interrupted.";
      if (!parameters.ListDeployment)
      {
        detail = "there is no data to restore.";
      }
      // The missing-USB reason replaces the other detail and softens "Cannot" to "Will not".
      if (parameters.ZipDataIsMissingDuringBoot)
      {
        not = "Will not";
        detail = "it was located on a missing USB drive.";
      }

      string logMessage = "Not restoring data to client '" + client.TagName + "' as " + detail;
      s_restoring.TraceEvent(TraceEventType.Warning, 0, logMessage);
      StatusBar.SendMessage(new WarningMsgEventArgs(not + " restore the previous showfile as " + detail, MsgAssignerArgs.StatusMessageDuration.Short));
    }

    void LogRestoreSkipped(ProxyClientDetails client)
    {
      // Why did we not restore on the remote?
      string logMessage;
      string stsMessage;
      // The local Audio Server gets a single attempt, tracked through the indicator file, not the
      // retry counter.
      if (IsLocalAudioServer(client))
      {
        logMessage = "Not restoring data to client '" + client.TagName + "' as the last attempt failed.";
        stsMessage = "Cannot restore the last showfile as the previous attempt failed.";
      }
      else if (m_restoreTracker.GetRestoreCount(client.TagName) >= MaxRetries)
      {
        logMessage = string.Format("Not restoring data to client '{0}' as the last {1} attempts failed.", client.TagName, MaxRetries);
        stsMessage = string.Format("Cannot restore the last showfile to this client as {0} previous attempts failed.", MaxRetries);
      }
      else
      {
        logMessage = "Not restoring data to client '" + client.TagName + "' as the local Audio Server failed to restore.";
        stsMessage = "Cannot restore the last showfile to a client app as the main Audio Server has failed to restore its showfile.";
      }

      s_restoring.TraceEvent(TraceEventType.Warning, 0, logMessage);
      StatusBar.SendMessage(new WarningMsgEventArgs(stsMessage, MsgAssignerArgs.StatusMessageDuration.Short));
    }

    /// <summary>
    /// Start tracking a restore attempt for this client
    /// </summary>
    public void RecordRestoreAttempt(ProxyClientDetails client)
    {
      // For the local Audio Server the indicator file is written before the attempt, so a crash
      // mid-restore leaves it in place and blocks the next restore.
      if (IsLocalAudioServer(client))
      {
        // Set indicator file showing single shot restore has failed
        m_restoreIndicator.SetFlagFile(m_stagingRestoringDir);
      }
      else
      {
        // Start background wait for completion
        if (!m_restoreTracker.HasServer(client.TagName))
        {
          m_restoreTracker.AddServer(client.TagName);
        }

        m_restoreTracker.IncrementRestoreCount(client.TagName);
      }
    }

    public string DescribeAttempt(ProxyClientDetails client)
    {
      return IsLocalAudioServer(client) ? "single attempt" : $"attempt {m_restoreTracker.GetRestoreCount(client.TagName)} of {MaxRetries} ({client.TagName})";
    }

    /// <summary>
    /// Take action when this client is restored (or not)
    /// </summary>
    public void RecordRestoreSuccess(ProxyClientDetails client)
    {
      // On completion the local Audio Server's indicator is handled instead of the remote counter.
      if (IsLocalAudioServer(client))
      {
        m_restoreIndicator.DeleteFlagFile(m_stagingRestoringDir);
        return;
      }

      m_restoreTracker.ResetRestoreCount(client.TagName);
    }

    /// <summary>
    /// Clear the remote restore failed indicator (if present)
    /// </summary>
    public void ClearRestoringFile()
    {
      // Only deletes when the file exists; a deletion failure is logged and not rethrown.
      if (RestoringFileExists())
      {
        try
        {
          File.Delete(m_stagingRestoringDir);
        }
        catch(System.Exception ex)
        {
          s_restoring.TraceEvent(TraceEventType.Error, 0, "Exception when clearing the 'Restoring' file! {0}", ex);
        }
      }
    }

    /// <summary>
    /// True only for an Audio Server on this same machine.
    /// </summary>
    bool IsLocalAudioServer(ProxyClientDetails client)
    {
      return client.MachineName.Equals(ProcessUtil.MachineName) && client.Type == ComponentType.AudioServer;
    }

    bool StateChecksGoodToContinue(ProxyClientDetails client)
    {
      // While the indicator file exists, no client is restored, local or remote.
      bool remoteRestoreIndicatorClear = !RestoringFileExists();

      if (IsLocalAudioServer(client))
      {
        return remoteRestoreIndicatorClear;
      }

      // Fail and stop trying if audio did not work the maximum number of times 
      return remoteRestoreIndicatorClear && m_restoreTracker.GetRestoreCount(client.TagName) < MaxRetries;
    }

    bool RestoringFileExists()
    {
      return File.Exists(m_stagingRestoringDir);
    }

    void OnRestoreComplete(object sender, EventArgs e)
    {
      BackupAvailable?.Invoke(this, EventArgs.Empty);
    }
  }
}
