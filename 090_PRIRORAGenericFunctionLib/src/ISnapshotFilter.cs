using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///
  /// </summary>
  public interface ISnapshotFilter
  {
    /// <summary>
    ///   The filter has changed by user interaction - usually from a token.
    /// </summary>
    event Action FilterChanged;

    /// <summary>
    /// The display needs changing. (Something has happened that means the touchscreen display needs attention).
    /// </summary>
    event Action DisplayChanged;

    /// <summary>
    ///   Determines whether X regularity can be stored to snapshots or not.
    /// </summary>
    /// <param name="regular">The regular.</param>
    /// <param name="regularity">The regularity.</param>
    /// <param name="autoSection">The automatic section.</param>
    /// <returns></returns>
    bool Store(int regular, AssignerRegularity regularity, AutoSection autoSection);

    /// <summary>
    ///   Allows X regularity to be recalled from snapshots or not.
    /// </summary>
    /// <param name="regular">The regular.</param>
    /// <param name="regularity">The regularity.</param>
    /// <param name="autoSection">The automatic section.</param>
    /// <returns></returns>
    bool Recall(int regular, AssignerRegularity regularity, AutoSection autoSection);

    /// <summary>
    ///   Tests if an inquiry has been made on a regularity
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="autoSection">The automatic section.</param>
    /// <returns></returns>
    bool InquiredOf(AssignerRegularity regularity, AutoSection autoSection);

    /// <summary>
    ///   The section is hidden for the specified regularity.
    /// </summary>
    /// <param name="autoSection">The automatic section.</param>
    /// <returns></returns>
    bool SectionHidden(AutoSection autoSection);

    /// <summary>
    ///   Sets the STORE of an automation SECTION (i.e. all regularities)
    /// </summary>
    /// <param name="autoSection">The automatic section.</param>
    /// <param name="store">The store.</param>
    void SetSectionStore(AutoSection autoSection, bool? store);

    /// <summary>
    ///   Sets the RECALL of an automation SECTION (i.e. all regularities)
    /// </summary>
    /// <param name="autoSection">The automatic section.</param>
    /// <param name="recall">The recall.</param>
    void SetSectionRecall(AutoSection autoSection, bool? recall);

    /// <summary>
    ///   Sets the STORE of a regularity automation SECTION
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="autoSection">The automatic section.</param>
    /// <param name="store">The store.</param>
    void SetRegularitySectionStore(AssignerRegularity regularity, AutoSection autoSection, bool? store);

    /// <summary>
    ///   Sets the RECALL of a regularity automation SECTION
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="autoSection">The automatic section.</param>
    /// <param name="recall">The recall.</param>
    void SetRegularitySectionRecall(AssignerRegularity regularity, AutoSection autoSection, bool? recall);

    /// <summary>
    ///   Resets this instance.
    /// </summary>
    void Reset();
  }
}
