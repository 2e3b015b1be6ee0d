using PRIRORA.NetworkTypes;
using ProtoBuf;
using System;
using System.Collections.Generic;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Interface for the Snapshot types.
  /// </summary>
  [ProtoContract]
  public interface ISnapshotMemento: ICloneable
  {
    /// <summary>
    ///   Tells the memento that its next fire will be from snapshots. Attaches montiring of parameter changes etc.
    /// </summary>
    void InjectIncoming();

    /// <summary>
    ///   Directs the memento to receive its current values from its main home (usually assigner) and store them away.
    /// </summary>
    void SetCurrentMemento();

    /// <summary>
    ///   Clears the current memento - this will give the object leave to load the NEXT stored value in to the snapshottable on
    ///   the next PREPARE FOR FIRE.
    /// </summary>
    void ClearSnapshottablesCurrentMemento();

    /// <summary>
    ///   reconnects the snapshottable to its connected assigner (if necessary) - used typically when resuming roll snap
    ///   operations on physically connected things
    /// </summary>
    /// <param name="tryReconnectSlaves">Some items will be refused entry because they are slaves, and don't want to be controlled by the snapshotte - override with this flag if this is an issue</param>
    void Reconnect(bool tryReconnectSlaves);

    /// <summary>
    /// reconnects THIS to the function to which THIS is attached.
    /// </summary>
    /// <param name="regular">The regular.</param>
    /// <param name="regularity">The regularity.</param>
    /// <param name="warningNotExpected">if set to <c>true</c> [warning not expected].</param>
    void ReconnectToThis(int regular, AssignerRegularity regularity, bool warningNotExpected = true);

    /// <summary>
    /// Upgrades/Downgrades this memento.
    /// </summary>
    /// <param name="snapshot">The snapshot.</param>
    /// <param name="automationVersion">The automation version.</param>
    /// <param name="upgradeDowngrade">The upgrade downgrade.</param>
    /// <param name="upgradeDowngradeMetadata">The upgrade downgrade metadata.</param>
    void UpgradeDowngrade(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);

    /// <summary>
    /// Tells the feature to 'load' its edit memento to its control surface control Function.
    /// </summary>
    void InjectForEdit();

    /// <summary>
    /// Clears the edit memento - thereby preventing its future firing.
    /// </summary>
    void ClearEditMemento();

    /// <summary>
    /// Snapshottables Loaded from memory must merge their values into the SystemSnapshot Object - this is done by calling MergeChanges
    /// Only the Current memento should be merged (?!)
    /// </summary>
    /// <param name="mergeSnapshot"> </param>
    /// <param name="filter"> </param>
    /// <param name="storeMode"> </param>
    void MergeChanges(ISnapshot mergeSnapshot, ISnapshotFilter filter, StoreMode storeMode);

    /// <summary>
    ///   Checks if the snapshottable has the same identity as the compare memento - does not check values.
    /// </summary>
    /// <param name="memento">The memento.</param>
    /// <param name="excludeRegular">if set to <c>true</c> [exclude regular].</param>
    /// <returns></returns>
    bool SameIdentity(ISnapshotMemento memento, bool excludeRegular);

    /// <summary>
    /// Unlike SameIdentity, this also compares values. The optional preamble is text for
    /// diagnostics.
    /// </summary>
    bool SameIdentityAndValue(ISnapshotMemento memento, string diagPreamble = null);

    /// <summary>
    ///   A unique value representing an individual control surface. This number may be optimised to have one-byte encoding.
    /// </summary>
    /// <value>The visitor identifier.</value>
    int VisitorId { get; set; }

    /// <summary>
    ///   Aggregate upon snapshottables - modify their currentMemento.
    /// </summary>
    /// <param name="rollMem">The roll memento.</param>
    /// <param name="snapFilt">The filter.</param>
    /// <param name="filterArgs">The filter arguments.</param>
    /// <param name="combineMode">if set to <c>true</c> dynamic 100% 999.</param>
    void RollModify(ISnapshotMemento rollMem, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode);

    /// <summary>
    /// returns a CLONE of the rollmemento, if the rollmemento matched ME, else RETURN NULL;
    /// </summary>
    /// <param name="snapshot">Snapshot to add to.</param>
    /// <param name="snapFilt">Snapshot filter to use.</param>
    /// <param name="filterArgs">Snapshot filter arguments to use.</param>
    /// <param name="combineMode">if set to <c>true</c> dynamic 100% 999.</param>
    /// <returns></returns>
    ISnapshotMemento RollAdd(ISnapshot snapshot, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool combineMode);

    /// <summary>
    ///   returns a CLONE of the rollmemento, if the rollmemento matched ME
    /// </summary>
    /// <param name="snapFilt">The snap filt.</param>
    /// <param name="filterArgs">The filter arguments.</param>
    /// <returns></returns>
    bool RollRemove(ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs);

    /// <summary>
    ///   Writes the description of a snapshottable to the console, for debugging.
    /// </summary>
    /// <param name="preamble">The preamble.</param>
    void Show(string preamble);

    /// <summary>
    ///   Fires the edit memento to the control surface functions.
    /// </summary>
    void FireEditMemento();

    /// <summary>
    /// Calls the delegate against EVERY memento within THIS ONE.
    /// </summary>
    /// <param name="callback">The callback.</param>
    void ForEveryMemento(Action<ISnapshotMemento> callback);

    /// <summary>
    /// Removes all mementos which match this memento's identity. From a snapshot which may contain several.
    /// </summary>
    /// <param name="mementoToMatch">The memento to match.</param>
    void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch);

    /// <summary>
    /// Mementos the going.
    /// </summary>
    void MementoGoing();

    /// <summary>
    /// <para>Removes duplicates from every memento from subsubsubsnaps within the snapshot.</para>
    /// <para>Duplicate means different values of the same thing.</para>
    /// <para>If everything is being built correctly in the first place there probably should not be any.</para>
    /// <para>BUT: since hardware can insert values into snaps (slave channels, for instance) this routine
    /// serves as a safety net to avoid duplicate mementoes within subsnaps.</para>
    /// </summary>
    /// <returns>Number of mementos removed</returns>
    int PurgeDuplicates();

    /// <summary>
    /// Removes mementoes which bring over default values from subsubsubsnaps.
    /// </summary>
    /// <returns>Number of mementos removed</returns>
    int PurgeDefaultValues();

    /// <summary>
    /// Removes mementoes which cannot take effect because they are attached to things that could never be recalled from
    /// the typed showfile (bad descriptions)
    /// </summary>
    /// <returns>Number of mementos removed</returns>
    int PurgeInvalidMementos();
    /// <summary>
    /// Returns true when the memento is attached to something that cannot be recalled, which is the
    /// test PurgeInvalidMementos removes by.
    /// </summary>
    bool IsInvalid();
    /// <summary>
    /// Returns true when the memento carries only a default value, which is the test
    /// PurgeDefaultValues removes by.
    /// </summary>
    bool IsDefaultValue();

    /// <summary>
    /// Removes from this memento what matches subtractMemento. The optional text is used only for
    /// diagnostics.
    /// </summary>
    void Subtract(ISnapshotMemento subtractMemento, string diagPremable = null);
  }
}
