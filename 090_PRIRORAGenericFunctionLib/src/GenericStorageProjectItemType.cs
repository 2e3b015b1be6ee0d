namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Project Itemtypes for which there is a specialised configuration for snapshot storage
  /// </summary>
  public enum GenericStorageProjectItemType
  {
    /// <summary>
    ///   To be used if no special storage requirements needed.
    /// </summary>
    Misc,

    /// <summary>
    ///   Must be used for masters and aux mute groups.
    /// </summary>
    MuteGroup,

    /// <summary>
    ///   Must be used for masters and aux faders.
    /// </summary>
    Fader,

    /// <summary>
    ///   Must be used for masters and aux meters.
    /// </summary>
    Meter,

    /// <summary>
    ///   To be used for solos.
    /// </summary>
    Solo,

    /// <summary>
    /// To be used input route/insert diversion.
    /// </summary>
    PathProcessing,

    /// <summary>
    /// Used for values that need loading before other values are loaded (used internally by LibSal)
    /// </summary>
    LegacyBeforeLoad,

    /// <summary>
    /// Used for values that need to load but not save (const aux sends
    /// </summary>
    LegacyLoadOnly,

    /// <summary>
    /// Panning control - thisiss handled differently in the gui to avoid aux-changes during a snapshot recall
    /// </summary>
    PanningSetup,

    /// <summary>
    /// used for monitoring values
    /// </summary>
    Monitoring,

    /// <summary>
    /// User Settings etc. stored for safe keeping in a control key - currently read only from PRODUCTION search key.
    /// </summary>
    ProductionAutomation,

    /// <summary>
    /// Stores values for associated NetIO directed control - sends machine panel controls to showfile/NetIO box.
    /// </summary>
    AfvControl,

    /// <summary>
    /// Stores values for associated NetIO directed control - sends machine panel controls to showfile/NetIO box.
    /// </summary>
    DawControl,

    /// <summary>
    /// Snapshot memento storage for dynamic automation.
    /// </summary>
    DynamicAutomation,

    /// <summary>
    /// Input time-outs (hibernation and screen saver times) kept in the showfile.
    /// </summary>
    FilterSystem,

    /// <summary>
    /// A group selection function's value kept in the showfile.
    /// </summary>
    Function,

    /// <summary>
    /// The application view controller's settings (003: restrict channel view, user key screen,
    /// channel view anchor) kept in the showfile.
    /// </summary>
    Show,
    // Named by the graphics assigner (092).
    PathLock,

    /// <summary>
    /// Values kept in the showfile per panel (030's MADI port redundancy switches).
    /// </summary>
    ByPanelID,

    /// <summary>
    /// A global setting kept in the showfile (030's SRC in switch).
    /// </summary>
    GlobalSetting,

    /// <summary>
    /// A device's setting kept in the showfile (017's configured Blacklight port mode).
    /// </summary>
    Device,

        // Stored by the front panel (088): the selected monitor section. Numbered clear of the values above.
        SelectedMonitorSection = 100,
  }
}
