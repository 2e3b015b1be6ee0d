using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Implemented by megers/pagers/etc. to control which snapshot storage locations are used under specific circumstances
  /// </summary>
  public interface IGenericStorageAutomator
  {
    /// <summary>
    /// Reports whether snapshot storage for this regularity is automated when nothing else has been
    /// set.
    /// </summary>
    bool RegularityShouldBeAutomatedByDefault(AssignerRegularity regularity);

    /// <summary>
    /// Does the same as the regularity check, but for an automation section.
    /// </summary>
    bool AutoSectionShouldBeAutomatedByDefault(AutoSection autoSection);

    /// <summary>
    /// Builds the automation entity that will report events for the given storage.
    /// </summary>
    IAutomatedEntity BuildAutomatedEntity(SnapshotStorageGenericStorage snapshotStorageGenericStorage);

    /// <summary>
    /// This is null when there is no playback thread id to report.
    /// </summary>
    int? PlaybackThreadId { get; }
  }
}
