using System.Linq;

namespace PRIRORA.GenericFunctionLib {
  /// <summary>
  ///   the ways that values may be stored in snapshots on various (STORE) button presses
  /// </summary>
  public enum StoreMode {
    /// <summary>
    ///   Stores all automated parameters into snapshot, although only if those parameters have changed since last loaded
    ///   snapshot
    /// </summary>
    StoreNew,

    /// <summary>
    ///   Stores all automated parameters into snapshot config if controlPage to show etc.
    /// </summary>
    StoreNewAll,

    /// <summary>
    ///   Store new snapshot that is a copy of the current (Loaded/Did Not Change) snapshot.
    /// </summary>
    StoreNewCurrent,

    /// <summary>
    ///   Store new snapshot that is a copy of the current (Loaded/Did Not Change) snapshot.
    /// </summary>
    StoreUpdateCurrent,

    /// <summary>
    ///   Store new snapshot with outputs from another (CurrentMemento...) that have changed (Loaded/Did Not Change) snapshot.
    /// </summary>
    StoreChangesFromCurrent,

    /// <summary>
    ///   Modifies all the parameters inside the snapshot absolutely to their edit-memento values
    /// </summary>
    StoreModifyAbs,

    /// <summary>
    ///   Modifies all the parameters inside the snapshot relatively or incrementally to their edit-memento values
    /// </summary>
    StoreModifyRel,

    /// <summary>
    ///   Updates the CURRENT snapshot content - this function has the added rule to be careful about record button state on
    ///   users behalf
    /// </summary>
    StoreModifyCurAbs,
    /// <summary>
    ///   Stores into a new snapshot the automated parameters that are no longer at their initial values
    /// </summary>
    StoreNewDefault

  }
}
