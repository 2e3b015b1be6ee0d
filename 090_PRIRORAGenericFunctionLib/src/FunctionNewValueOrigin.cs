namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Describes who generated a new value for a GenericFunction
  /// </summary>
  public enum FunctionNewValueOrigin
  {
    /// <summary>
    /// Origin not specified - what sort of use would that be?
    /// </summary>
    Unknown = 0,
    None = Unknown,

    /// <summary>
    /// From a standard/dynamic snapshot memento context
    /// </summary>
    SnapshotRecall = 1,
      
    /// <summary>
    /// Dynamic automation (from a dynamic automation memory of some kind)
    /// </summary>
    DynamicAutomationPlayback = 2,

    // A value that the hardware side forces (the SNMP agent on hardware without SNMP, 156).
    Downstream = 3,

    // A value set as if the user had made it (101's clear attention switch going back to off).
    UserInput = 4,
    // Named by the graphics assigner (092).
    Local = 5,
    // A value copied from the function's twin: a MADI port's main or backup redundancy switch
    // taking the other's value (030).
    FromGemini = 6,
    // A value the program sets itself, not the user (017's port mode functions and bridge-mode
    // clearer).
    ApplicationDriven = 7,
  }
}
