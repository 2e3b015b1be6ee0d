using ProtoBuf;
using System;
using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Interface of Snapshot Objects
  /// </summary>
  [ProtoContract(IgnoreListHandling = true)]
  public interface ISnapshot: ICloneable
  {
    /// <summary>
    ///   Adds the specified memento.
    /// </summary>
    /// <param name="memento">The memento.</param>
    void Add(ISnapshotMemento memento);

    /// <summary>
    ///   Adds the memento* from ROLL SNAP on to THIS snap - THIS INCLUDES FILTER. This is a merging action.
    /// </summary>
    /// <param name="rollSnap">The roll snap.</param>
    /// <param name="snapFilt">The snap filt.</param>
    /// <param name="filterArgs">The filter arguments.</param>
    /// <param name="excludeRegular">if set to <c>true</c> [exclude regular].</param>
    /// <param name="combineMode">if set to <c>true</c> dynamic 100 999.</param>
    void RollUp(ISnapshot rollSnap, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool excludeRegular, bool combineMode);

    /// <summary>
    ///   Find with the same identity as the specified memento.
    /// </summary>
    /// <param name="memento">The memento.</param>
    /// <param name="excludeRegular">if set to <c>true</c> [exclude regular].</param>
    /// <returns></returns>
    ISnapshotMemento FindWithSameIdentity(ISnapshotMemento memento, bool excludeRegular);

    /// <summary>
    ///   Adds my many mementos.
    /// </summary>
    /// <param name="mementoes">The mementoes.</param>
    void AddList(IEnumerable<ISnapshotMemento> mementoes);

    /// <summary>
    ///   Removes my many mementos.
    /// </summary>
    /// <param name="mementoes">The mementoes.</param>
    void RemoveList(IEnumerable<ISnapshotMemento> mementoes);

    /// <summary>
    /// Removes all mementos which match this memento's identity. From a snapshot which may contain several.
    /// </summary>
    /// <param name="mementoToMatch">The memento to match.</param>
    void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch);
  }
}
