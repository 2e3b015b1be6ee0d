namespace AudioEngine
{
  /// <summary>
  /// Represents alarm and warning limits and the choice of status bar
  /// display colours for a reading.
  /// </summary>
  internal class PageTree
  {
    #region Internal Types

    /// <summary>
    /// Defines the possible status bar display colours.
    /// </summary>
    internal enum AddinFactory
    {
      valuesDisposed = 0,

      currentPath = 1,

      currentWindow = 2,

      parentNames = 3,

      versionSet = 4
    }

    #endregion

    #region Private Member Variables

    /// <summary>
    /// Above this level the alarm is active.
    /// </summary>
    private float highAlarm = 0;

    /// <summary>
    /// Above this level the warning is active.
    /// </summary>
    private float highWarning = 0;

    /// <summary>
    /// Below this level the warning is active.
    /// </summary>
    private float lowWarning = 0;

    /// <summary>
    /// Below this level the alarm is active.
    /// </summary>
    private float lowAlarm = 0;

    #endregion

    public PageTree()
    {
    }

    #region Public Methods and Properties

    /// <summary>
    /// Gets or sets the limit for alert level, above which
    /// alarm will be raised.
    /// </summary>
    public float HighAlarm
    {
      get
      {
        return highAlarm;
      }

      set
      {
        highAlarm = value;
      }
    }

    /// <summary>
    /// Gets or sets the limit for warning level, above which
    /// warning will be raised.
    /// </summary>
    public float HighWarning
    {
      get
      {
        return highWarning;
      }

      set
      {
        highWarning = value;
      }
    }

    /// <summary>
    /// Gets or sets the limit for warning level, below which
    /// warning will be raised.
    /// </summary>
    public float LowWarning
    {
      get
      {
        return lowWarning;
      }

      set
      {
        lowWarning = value;
      }
    }

    /// <summary>
    /// Gets or sets the limit for alert level, below which
    /// alarm will be raised.
    /// </summary>
    public float LowAlarm
    {
      get
      {
        return lowAlarm;
      }

      set
      {
        lowAlarm = value;
      }
    }

    /// <summary>
    /// Method to establish the alert level placement and any alert status or
    /// warning status that should apply. Then use this status to determine
    /// the colour to report.
    /// </summary>
    /// <param name="value">The value for which alarm state colour is required.</param>
    /// <returns>Alarm state colour for given value.</returns>
    public PageTree.AddinFactory DeployDeployment(float value)
    {
      // The high limits are checked first, so a value at or above HighAlarm is always reported as
      // an alarm, even if the low limits overlap it. Each comparison is inclusive. For example,
      // with HighAlarm 70 and HighWarning 60, a value of 60 returns currentWindow and 70 returns
      // currentPath.
      if (value >= HighAlarm)
      {
        return AddinFactory.currentPath;
      }
      else if (value >= HighWarning)
      {
        return AddinFactory.currentWindow;
      }
      else if (value <= LowAlarm)
      {
        return AddinFactory.versionSet;
      }
      else if (value <= LowWarning)
      {
        return AddinFactory.parentNames;
      }
      else
      {
        // With every limit left at 0, any value of 0 or above hits the high alarm branch and any
        // negative value returns versionSet. The in-range colour therefore needs the limits to be
        // set.
        return AddinFactory.valuesDisposed;
      }
    }

    #endregion
  }
}
