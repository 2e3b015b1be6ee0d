#region Using Directives

using PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.EventManagement.Hosts.AudioServerInterfaces
{
  /// <summary>
  /// An interface to a method of getting an instance of an <see cref="IEventManagerAccessiblePath"/>
  /// instance.
  /// </summary>
  public interface IEventManagerPathAccessor
  {
    /// <summary>
    /// Returns an <see cref="IEventManagerAccessiblePath"/> instance.
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="regular">The regular.</param>
    /// <returns>An <see cref="IEventManagerAccessiblePath"/> instance.</returns>
    IEventManagerAccessiblePath GetPath(AssignerRegularity regularity, int regular);
  }
}
