using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   A collection of snapshottables used in groupings to crossfade, hide the commonality of classes to hide plurality.
  /// </summary>
  public interface ISnapshotCrossfadeCollection
  {
    /// <summary>
    ///   Adds the specified snapshottable.
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="regular">The regular.</param>
    /// <param name="section">The section.</param>
    /// <param name="snapshottable">The snapshottable.</param>
    /// <param name="transitionStyle">The transition style.</param>
    void Add(AssignerRegularity regularity, int regular, AutoSection section, ISnapshottable snapshottable, TransitionStyle transitionStyle);

    /// <summary>
    ///   Fires all of the collected snapshottables.
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="regular">The regular.</param>
    /// <param name="section">The section.</param>
    /// <param name="transitionStyle">The transition style.</param>
    /// <param name="percent">The percent.</param>
    void FireAll(AssignerRegularity regularity, int regular, AutoSection section, TransitionStyle transitionStyle, double percent);
  }
}
