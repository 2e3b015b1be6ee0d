#region Using Directives

using System;

using PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.EventManagement.Hosts.AudioServerInterfaces
{
  /// <summary>
  /// An interface that is implemented by a path that can determine
  /// whether it is in use or not (within an Event for example).
  /// </summary>
  public interface IEventManagerAccessiblePath
  {
    /// <summary>
    /// Notifies of a change to the in use state.
    /// </summary>
    event EventHandler InUseChanged;

    /// <summary>
    /// Gets whether the allocation is in use.
    /// </summary>
    bool InUse
    {
      // Subscribers to InUseChanged are told when this value changes.
      get;
    }

    /// <summary>
    /// Returns the regularity/regular combination.
    /// </summary>
    /// <value>The regularity and regular.</value>
    RegularAndRegularity RegularAndRegularity
    {
      // Identifies the path. It pairs with the regularity and regular arguments that
      // IEventManagerPathAccessor.GetPath takes.
      get;
    }
  }
}
