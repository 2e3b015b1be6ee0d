namespace Project
{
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

  /// <summary>
  /// Provides the Server some with tools to coordinate the restoration of showfiles to 
  /// registered client devices based on what has been previously prepared by the Server itself
  /// in advance of sending the files to the client
  /// </summary>
  class ClientRestore
  {
    /// <summary>
    /// Marks and unmarks the 'Restoring' indicator file
    /// </summary>
    private readonly FlagFile marker =
      new FlagFile();

    /// <summary>
    /// now using some base rather than fixed paths for this
    /// </summary>
    private readonly string restoringFilePath = 
      Path.Combine(SystemFilePaths.ProjectBackgroundDir,
                  "Restoring");

    /// <summary>
    /// Tracks the numbers of times restoration has been attempted per client
    /// </summary>
    private readonly RestoreAttempts attempts =
      new RestoreAttempts();

    /// <summary>
    /// Trace source for this object
    /// </summary>
    private static readonly SeverityTraceSource trace =
      new SeverityTraceSource("ClientRestore", SourceLevels.Information);

    /// <summary>
    /// Decides whether a client (local or network) should be restored to its previous state
    /// </summary>
    /// <param name="details">The client details</param>
    /// <param name="parameters">The restore parameters</param>
    /// <returns>true if the client should be restored</returns>
    public bool ShouldRestore(
      ProxyClientDetails details,
      ClientRestoreParameters parameters)
    {
      // The attempt check runs first because its result decides which of the two reports is sent.
      bool canAttempt = this.CanAttemptRestore(details);

      // Restoring needs both a data source and permission to attempt; the non-short-circuit &
      // evaluates both operands, but both are plain bools already computed.
      bool restore =
        parameters.HasDataToRestore &
        (canAttempt);

      if (!canAttempt)
      {
        // When attempts are blocked, only the blocked report is sent, even if there is also no
        // data, so the user sees one message rather than two.
        this.ReportRestoreBlocked(details);
        return restore;
      }

      if (!parameters.HasDataToRestore)
      {
        // Here attempts are allowed but there is nothing to restore, so the result is false and
        // the reason is reported.
        this.ReportNotRestoring(details, parameters);
      }

      return restore;
    }

    /// <summary>
    /// Logs and shows why the previous showfile is not restored to a client
    /// </summary>
    /// <param name="details">The client details.</param>
    /// <param name="parameters">The restore parameters</param>
    public void ReportNotRestoring(
      ProxyClientDetails details,
      ClientRestoreParameters parameters)
    {
      // These defaults apply only when data exists but restoring is still declined by a caller;
      // the checks below override them.
      string verb = "Cannot";
      string reason = "the last load was interrupted.";
      if (!parameters.HasDataToRestore)
      {
        reason = "there is no data to restore.";
      }
      // This check comes last so that a missing USB drive takes priority over "no data";
      // DetermineSource also returns None in that case, so both conditions are usually true
      // together.
      if (parameters.ZipDataIsMissingDuringBoot)
      {
        verb = "Will not";
        reason = "it was located on a missing USB drive.";
      }
      string message =
        "Not restoring data to client '" + details.TagName +
        "' as " + reason;
      ClientRestore.trace.TraceEvent(TraceEventType.Warning, 0, message);
      StatusBar.SendMessage(new WarningMsgEventArgs(verb +
          " restore the previous showfile as " + reason,
          MsgAssignerArgs.StatusMessageDuration.Long));
    }

    /// <summary>
    /// Logs and shows why restoration to a client is blocked by earlier failures
    /// </summary>
    /// <param name="details">The client details.</param>
    private void ReportRestoreBlocked(ProxyClientDetails details)
    {
      string logMessage;
      string statusMessage;
      // The local audio server is checked first because it is limited to a single attempt through
      // the 'Restoring' file, not through the attempt count.
      if (this.IsLocalAudioServer(details))
      {
        logMessage =
          "Not restoring data to client '" + details.TagName +
          "' as the last attempt failed.";
        statusMessage = "Cannot restore the last showfile as the previous attempt failed.";
      }
      else if (this.attempts.GetCount(details.TagName) >=
        RestoreAttempts.Limit)
      {
        logMessage = string.Format(
          "Not restoring data to client '{0}' as the last {1} attempts failed.",
          details.TagName,
          RestoreAttempts.Limit);
        statusMessage = string.Format(
          "Cannot restore the last showfile to this client as {0} previous attempts failed.",
          RestoreAttempts.Limit);
      }
      else
      {
        // If this remote client is under its limit, the only other way to be blocked is the
        // 'Restoring' file left by the local audio server.
        logMessage =
          "Not restoring data to client '" + details.TagName +
          "' as the local Audio Server failed to restore.";
        statusMessage =
          "Cannot restore the last showfile to a client app as the main Audio Server has failed to restore its showfile.";
      }

      ClientRestore.trace.TraceEvent(TraceEventType.Warning, 0, logMessage);
      StatusBar.SendMessage(new WarningMsgEventArgs(statusMessage, MsgAssignerArgs.StatusMessageDuration.Long));
    }

    /// <summary>
    /// Records a restore attempt for a client
    /// For the local audio server the 'Restoring' file is marked,
    /// for other clients the attempt count is incremented
    /// </summary>
    /// <param name="details">
    /// The client being restored
    /// </param>
    public void RecordRestoreAttempt(ProxyClientDetails details)
    {
      if (this.IsLocalAudioServer(details))
      {
        // The marker file persists across restarts, so a crash during the local restore blocks the
        // next attempt until the file is unmarked or deleted.
        this.marker.SetFlagFile(this.restoringFilePath);
      }
      else
      {
        // Remote counts are held only in memory and keyed by TagName, so clients that share a tag
        // name share one count.
        this.attempts.Increment(details.TagName);
      }
    }

    /// <summary>
    /// Returns a description of the attempt number for a client
    /// </summary>
    /// <param name="details">
    /// The client being restored
    /// </param>
    /// <returns>a string representing the client restore status</returns>
    public string DescribeAttempt(ProxyClientDetails details)
    {
      if (this.IsLocalAudioServer(details))
      {
        return "single attempt";
      }
      // This reads the count as it stands; if it is called after RecordRestoreAttempt, the first
      // try reads "attempt 1 of 3".
      return string.Format(
        "attempt {0} of {1} ({2})",
        this.attempts.GetCount(details.TagName),
        RestoreAttempts.Limit,
        details.TagName);
    }

    /// <summary>
    /// Records a successful restore for a client
    /// For the local audio server the 'Restoring' file is unmarked,
    /// for other clients the attempt count is cleared
    /// </summary>
    /// <param name="details">
    /// The client that was restored
    /// </param>
    public void RecordRestoreSuccess(ProxyClientDetails details)
    {
      if (this.IsLocalAudioServer(details))
      {
        this.marker.DeleteFlagFile(this.restoringFilePath);
      }
      else
      {
        // Clearing sets the count back to zero rather than removing the entry; either way GetCount
        // returns 0 afterwards.
        this.attempts.Clear(details.TagName);
      }
    }

    /// <summary>
    /// Deletes the restoring file
    /// This should be performed only after a probation period
    /// Rationale for this is that with a hardware failure in which the Surface Pro is
    /// switched off quickly the second time, after an 'Unsafe' restore of the showfile
    /// it might kill the showfile despite it being readable...
    /// </summary>
    public void ClearRestoringFile()
    {
      // A missing file is the normal case and returns quietly instead of going through the delete
      // call.
      if (!this.RestoringFileExists())
      {
        return;
      }

      try
      {
        File.Delete(this.restoringFilePath);
      }
      catch (Exception ex)
      {
        // A failed delete is logged and swallowed; the file stays, and restores remain blocked
        // until it is removed.
        ClientRestore.trace.TraceEvent(TraceEventType.Error, 0, "Exception when clearing the 'Restoring' file! {0}", ex);
      }
    }

    /// <summary>
    /// Works out if we're fixing restoration on the local computer
    /// </summary>
    /// <param name="details">The client details.</param>
    /// <returns>
    /// true if the client is the audio server on this local machine
    /// </returns>
    private bool IsLocalAudioServer(
      ProxyClientDetails details)
    {
      // This is true only when the machine name matches exactly, with a case-sensitive Equals, and
      // the type is AudioServer; an audio server on another machine is counted like any other
      // remote client.
      return (details.MachineName.Equals(ProcessUtil.MachineName)) &&
        details.Type == ComponentType.AudioServer;
    }

    /// <summary>
    /// Returns true if the 'Restoring' file is absent and, for clients other than
    /// the local audio server, fewer attempts than the limit have been made
    /// </summary>
    /// <param name="details">The client details.</param>
    /// <returns>false when restoration must not be attempted</returns>
    private bool CanAttemptRestore(ProxyClientDetails details)
    {
      // The 'Restoring' file blocks every client, not only the local audio server, because a
      // failed local restore blocks the remote restores as well.
      bool noRestoringFile = !this.RestoringFileExists();
      if (this.IsLocalAudioServer(details))
      {
        return noRestoringFile;
      }

      // Attempts are allowed while the count is below the limit, so counts 0, 1 and 2 pass and 3
      // blocks.
      return noRestoringFile && this.attempts.GetCount(details.TagName) < RestoreAttempts.Limit;
    }

    /// <summary>
    /// Checks whether file "Restoring" exists
    /// </summary>
    /// <returns>true if file "Restoring" exists</returns>
    private bool RestoringFileExists()
    {
        return File.Exists(this.restoringFilePath);
    }
  }
}
