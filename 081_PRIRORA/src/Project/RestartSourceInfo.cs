using System;
using System.IO;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Project
{
  /// <summary>
  /// Decides at startup whether this is a normal load, a crash recovery or a recovery after a
  /// failed load.
  /// </summary>
  internal class RestartSourceInfo
  {
    public enum RestartSource { Normal, CrashRecovery, LoadException }

    readonly SeverityTraceSource m_trace;
    readonly DirectoryInfo m_newestBackgroundDirInfo;

    /// <summary>
    /// True if there is an expected background directory that exists
    /// </summary>
    bool m_backgroundExists;

    /// <summary>
    /// True if the show file of the last load exists
    /// </summary>
    bool m_previousLoadComplete;

    /// <summary>
    /// The time when we saved the last time
    /// </summary>
    DateTime m_previousLoadTimeStamp;

    /// <summary>
    /// Figure out what kind of restart this is
    /// </summary>
    /// <param name="trace"></param>
    public RestartSourceInfo(SeverityTraceSource trace)
    {
      this.m_trace = trace;
      this.m_newestBackgroundDirInfo = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Background.GetLastSavedDir();
      Init();
    }

    /// <summary>
    /// Get the current show file path that might need to be restored
    /// </summary>
    public string CurZipDataPath { get; private set; }

    /// <summary>
    /// Gets the current Background path
    /// </summary>
    public string CurBgndPath { get; private set; }

    /// <summary>
    /// Is the zip file on a USB drive with no drive present yet?
    /// </summary>
    public bool ZipDataIsMissingDuringBoot { get; private set; }

    /// <summary>
    /// Was the zip file stored on a USB drive
    /// </summary>
    public bool ZipDataOnUsb { get; private set; }

    /// <summary>
    /// What sort of operation
    /// </summary>
    public RestartSource Source { get; private set; }

    /// <summary>
    /// Gets a value indicating if saved data is available
    /// </summary>
    public bool ListDeployment => Source != RestartSource.Normal;

    private void Init()
    {
      try
      {
        // Get show info
        CurZipDataPath = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectPath;
        // DateTime.MinValue when the path is invalid, so any existing background folder counts as
        // newer.
        m_previousLoadTimeStamp = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectPathValid ? Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.Metadata.LastSavedTime : DateTime.MinValue;
        m_previousLoadComplete = File.Exists(CurZipDataPath);

        // Work out where we are restoring from
        ZipDataOnUsb = IsZipDataOnUsb();
        // Must run after m_previousLoadComplete and ZipDataOnUsb are set, since it reads both.
        ZipDataIsMissingDuringBoot = IsZipDataMissingDuringBoot();

        // Figure out the background directory path and if it exists
        if (this.m_newestBackgroundDirInfo != null && this.m_newestBackgroundDirInfo.Exists)
        {
          CurBgndPath = m_newestBackgroundDirInfo.FullName;
          // Stays false when there is no newest background folder, so crash recovery is then never
          // chosen.
          m_backgroundExists = !string.IsNullOrWhiteSpace(CurBgndPath);
        }

        Source = DetermineSource();
      }
      catch (Exception ex)
      {
        m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClientRestoreParameters.Init: encountered exception: {0}", ex);
        throw;
      }
    }

    RestartSource DetermineSource()
    {
      // If the show file is located on a USB drive and the USB drive is not installed we will always say do a normal show file load.
      if (ZipDataIsMissingDuringBoot)
      {
        return RestartSource.Normal;
      }

      // If the background directory exists and was modified after the main showfile was created, we probably crashed, so resume
      if (IsResumingInProgress())
      {
        return RestartSource.CrashRecovery;
      }

      // The show file exists but the background is not newer.
      if (m_previousLoadComplete)
      {
        return RestartSource.LoadException;
      }

      // Shut down was normal, so load from show file
      return RestartSource.Normal;
    }

    bool IsZipDataOnUsb()
    {
      // An empty path counts as drive C. Any drive other than C or D is treated as USB; for
      // example "E:\show.zip" gives "e", which is USB.
      string driveToRemove = string.IsNullOrWhiteSpace(CurZipDataPath) ? "c" : Path.GetPathRoot(CurZipDataPath)[0].ToString().ToLower();
      return driveToRemove != "c" && driveToRemove != "d";
    }

    /// <summary>
    /// We are resuming in progress if the background is newer than the last stored show
    /// LastWriteTime: Gets or sets the time when the current file or directory was last written to.
    /// </summary>
    bool IsResumingInProgress()
    {
      return m_backgroundExists && m_newestBackgroundDirInfo.LastWriteTime > m_previousLoadTimeStamp;
    }

    bool IsZipDataMissingDuringBoot()
    {
      // AreHostClientsInSync returning false is read as clients being present.
      bool anyClientsExist = !Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.AreHostClientsInSync();
      // Missing means on USB, file not found and clients present.
      return ZipDataOnUsb && !m_previousLoadComplete && anyClientsExist;
    }
  }
}
