using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Interface for snapshottable objects
  /// </summary>
  public interface ISnapshottable
  {
    /// <summary>
    /// The user has interactd with me
    /// </summary>
    event EventHandler UserInput;
    
    /// <summary>
    ///   Clears the current memento - this will give the object leave to load the NEXT stored value in to the snapshottable on
    ///   the next PREPARE FOR FIRE.
    /// </summary>
    void ClearCurrentMemento();

    /// <summary>
    ///   Clears the edit memento - thereby preventing its future firing.
    /// </summary>
    void ClearEditMemento();

    /// <summary>
    /// Tells the feature to 'load' its edit memento to its control surface control Function.
    /// </summary>
    void FireEditMemento();

    /// <summary>
    /// Snapshottables Loaded from memory must merge their values into the SystemSnapshot Object - this is done by calling MergeChanges
    /// Only the Current memento should be merged (?!)
    /// </summary>
    /// <param name="snapShot"> </param>
    /// <param name="storeMode"> </param>
    /// <param name="filter"> </param>
    void StoreInSnapshot(ISnapshot snapShot, StoreMode storeMode, ISnapshotFilter filter);

    /// <summary>
    /// Invoked before load begins to avoid circularity with loading of mutes.
    /// </summary>
    /// <param name="threadId"></param>
    void PrepareForFire(int threadId);

    /// <summary>
    ///   Allow CurrentSnapshotMemento to enter the control surface functions.
    /// </summary>
    void Fire();

    /// <summary>
    /// This is the crossfade form of Fire. The percentage gives how far the snapshot's values are
    /// applied, for use with the PercentageFade transition style.
    /// </summary>
    void FirePercentage(double percentage);

    /// <summary>
    /// Fires to crossfade.
    /// </summary>
    /// <param name="crossfadeCollection">The crossfade collection.</param>
    /// <param name="filterArgs">The filter arguments.</param>
    void FireToCrossfade(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs);

    /// <summary>
    /// Determines whether there are pending changes against a given snapshot with optional filter.
    /// </summary>
    /// <param name="changes">if set to <c>true</c> [changes].</param>
    /// <param name="filter">The filter.</param>
    /// <param name="changesMode">The changes mode.</param>
    void PendingChanges(ref bool changes, ISnapshotFilter filter, PendingChangesMode changesMode);

    /// <summary>
    /// Sets the filter appropriately
    /// </summary>
    /// <param name="snapFilt">The snap filt.</param>
    /// <param name="setMode">The set mode.</param>
    /// <param name="filtArgs">The filt arguments.</param>
    void SetFilter(ISnapshotFilter snapFilt, FilterSetMode setMode, SnapshotFilterArgs filtArgs);
  }
}
