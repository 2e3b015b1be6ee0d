namespace Project
{
  using System;
  using System.Diagnostics;
  using System.IO;

  using PRIRORA.Severity;

  using PRIRORA.ProjectLib;
  using PRIRORA.TempestUtils;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Decodes parameters for restoration of the previous showfile to a remote client
  /// It's nearly all at construct time, taken from the project server's state
  /// </summary>
  class ClientRestoreParameters
  {
    /// <summary>
    /// Specifies the various data restore sources
    /// None if there is no valid source of zip data
    /// Boot when the background folder is newer than the last saved showfile
    /// NotBoot when only the last saved showfile is available
    /// </summary>
    public enum DataSource
    {
      /// <summary>
      /// No valid source available P.S. Can't be any data to restore...
      /// </summary>
      None,

      /// <summary>
      /// The background folder of the last save is newer than the showfile
      /// </summary>
      Boot,

      /// <summary>
      /// The last saved showfile exists
      /// </summary>
      NotBoot
    }

    /// <summary>
    /// Trace source used for logging
    /// </summary>
    private readonly SeverityTraceSource trace;

    /// <summary>
    /// Directory where the background data was last saved
    /// </summary>
    private readonly DirectoryInfo lastSavedDir;

    /// <summary>
    /// Whether the showfile exists
    /// </summary>
    private bool zipDataExists;

    /// <summary>
    /// Whether the background folder is known
    /// </summary>
    private bool bgndKnown;

    /// <summary>
    /// Last saved time of the showfile from the project server's metadata
    /// </summary>
    private DateTime lastSavedTime;

    /// <summary>
    /// Store of zip file location
    /// </summary>
    private string curZipDataPath;

    /// <summary>
    /// Store of background folder location
    /// </summary>
    private string curBgndPath;

    /// <summary>
    /// Flag to indicate that the previous showfile was on a non-existent USB drive
    /// </summary>
    private bool zipDataIsMissingDuringBoot;

    /// <summary>
    /// Flag indicating that the showfile resides on a drive other than C: or D:
    /// </summary>
    private bool zipDataOnUsb;

    /// <summary>
    /// Type of show file to restore
    /// </summary>
    private ClientRestoreParameters.DataSource source;

    /// <summary>
    /// Initializes a new instance of the ClientRestoreParameters class.
    /// </summary>
    /// <param name="trace">Trace source used for logging</param>
    public ClientRestoreParameters(SeverityTraceSource trace)
    {
      this.trace = trace;
      // The last saved directory is read before Init runs because Init and IsBgndNewer use it.
      this.lastSavedDir = Singleton<Project>.Instance.Server.Background.GetLastSavedDir();
      this.Init();
    }

    /// <summary>
    /// Gets the CurZipDataPath where the current path is defined in the project's server state metadata
    /// </summary>
    public string CurZipDataPath
    {
      get
      {
        return this.curZipDataPath;
      }

      private set
      {
        this.curZipDataPath = value;
      }
    }

    /// <summary>
    /// Gets the CurBgndPath of the last saved background folder
    /// </summary>
    public string CurBgndPath
    {
      get
      {
        return this.curBgndPath;
      }

      private set
      {
        this.curBgndPath = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the last used USB drive was missing at boot
    /// </summary>
    public bool ZipDataIsMissingDuringBoot
    {
      get
      {
        return this.zipDataIsMissingDuringBoot;
      }

      private set
      {
        this.zipDataIsMissingDuringBoot = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the last used showfile was on a USB drive
    /// </summary>
    public bool ZipDataOnUsb
    {
      get
      {
        return this.zipDataOnUsb;
      }

      private set
      {
        this.zipDataOnUsb = value;
      }
    }

    /// <summary>
    /// Gets a value of enumeration type indicating the source of the previous show zipfile that
    /// will be used for remote restoration
    /// </summary>
    public ClientRestoreParameters.DataSource Source
    {
      get
      {
        return this.source;
      }

      private set
      {
        this.source = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether we should attempt to restore on remote client
    /// It's true if Source is not None..., i.e. either boot or non-boot show file available
    /// </summary>
    public bool HasDataToRestore
    {
      get
      {
        return this.Source != ClientRestoreParameters.DataSource.None;
      }
    }

    /// <summary>
    /// All parameters now stored in Project state - hopefully all we'll ever need to do is pass project to this
    /// </summary>
    private void Init()
    {
      try
      {
        // Retrieve zip path information stored earlier by project server
        this.CurZipDataPath =
          Singleton<Project>.Instance.Server.State.ProjectPath;
        // When the project path is not valid, MinValue makes any existing background folder count
        // as newer.
        this.lastSavedTime = Singleton<Project>.Instance.Server.State.ProjectPathValid ?
          Singleton<Project>.Instance.Server.State.Metadata.LastSavedTime : DateTime.MinValue;

        // Double check whether the file exists
        this.zipDataExists = File.Exists(this.CurZipDataPath);
        // ZipDataOnUsb must be set before IsZipDataMissing, which reads it.
        this.ZipDataOnUsb = this.IsOnUsb();
        this.ZipDataIsMissingDuringBoot = this.IsZipDataMissing();

        if (this.lastSavedDir != null && this.lastSavedDir.Exists)
        {
          this.CurBgndPath = this.lastSavedDir.FullName;
          // bgndKnown stays false when the directory is null or missing, which keeps IsBgndNewer
          // from reading lastSavedDir in those cases.
          this.bgndKnown = !string.IsNullOrWhiteSpace(this.CurBgndPath);
        }

        this.Source = this.DetermineSource();
      }
      catch (Exception ex)
      {
        this.trace.TraceEvent(TraceEventType.Error, 0, "ClientRestoreParameters.Init: encountered exception: {0}", ex);
        // The exception is logged and then rethrown, so a failed Init fails construction instead
        // of leaving the parameters half set.
        throw;
      }
    }

    /// <summary>
    /// Works out where valid showfile data might be
    /// </summary>
    /// <returns>
    /// The source of the data to restore
    /// </returns>
    private ClientRestoreParameters.DataSource DetermineSource()
    {
      // A missing USB drive wins over a newer background folder, so no restore is offered from
      // stale data.
      if (this.ZipDataIsMissingDuringBoot)
      {
        return ClientRestoreParameters.DataSource.None;
      }

      if (this.IsBgndNewer())
      {
        return ClientRestoreParameters.DataSource.Boot;
      }

      // Reached only when the background folder is not newer, so an existing showfile is the
      // fallback.
      if (this.zipDataExists)
      {
        return ClientRestoreParameters.DataSource.NotBoot;
      }

      return ClientRestoreParameters.DataSource.None;
    }

    /// <summary>
    /// Works out if the showfile path is on a drive other than C: or D:
    /// </summary>
    /// <returns>
    /// True if the showfile path is on a removable (USB) drive
    /// </returns>
    private bool IsOnUsb()
    {
      // An empty path is treated as drive C, so it never counts as USB. A path with no root, such
      // as a relative path, makes GetPathRoot return an empty string, and indexing it throws.
      string drive = string.IsNullOrWhiteSpace(this.CurZipDataPath) ? "c" : Path.GetPathRoot(this.CurZipDataPath)[0].ToString().ToLower();
      return drive != "c" && drive != "d";
    }

    /// <summary>
    /// Returns true if the background folder is known and newer
    /// than the last saved time of the showfile
    /// </summary>
    /// <returns>
    /// True if the above holds true
    /// </returns>
    private bool IsBgndNewer()
    {
      return this.bgndKnown &&
          (this.lastSavedDir.LastWriteTime > this.lastSavedTime);
    }

    /// <summary>
    /// Works out whether the showfile was on a USB drive that is missing,
    /// provided no client is local to the server machine
    /// </summary>
    /// <returns>True if the showfile is on a missing USB drive</returns>
    private bool IsZipDataMissing()
    {
      bool noLocalClients = !Singleton<Project>.Instance.Server.Clients.IsLocalFrontPanelReady();
      // The drive counts as missing only when no client is local to the server; with a local
      // client present, this always returns false.
      return (this.ZipDataOnUsb && (!this.zipDataExists)) &
              noLocalClients;
    }
  }
}
