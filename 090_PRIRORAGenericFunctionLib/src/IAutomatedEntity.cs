using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  ///   Implemented by smaller projects that encapsulate snapshot automation aspects but report back events to larger projects
  /// </summary>
  public interface IAutomatedEntity
  {
    /// <summary>
    ///   Adds an event to the project that is purely for the purposes of reporting to the caller
    /// </summary>
    /// <param name="value">The value to report.</param>
    /// <param name="alwaysEnterWrite">
    ///   Super-override flag that forces calling layers into write regardless of settings - use with
    ///   caution.
    /// </param>
    void AddEvent(ValueEventArgs value, bool alwaysEnterWrite = false);

    /// <summary>
    ///   Instructs entity to enter 'replay mode'
    /// </summary>
    void EnterReplay();

    /// <summary>
    ///   Instructs entity to enter 'write mode'
    /// </summary>
    void EnterWrite();

    /// <summary>
    ///   To determine whether project in 'Write' mode or not
    /// </summary>
    bool InWrite();

    /// <summary>
    ///   To determine whether project in 'Snap mode
    /// </summary>
    bool SnapModeCurrentlyActive();

    /// <summary>
    ///   To determine whether project in 'Touch mode
    /// </summary>
    bool WriteOnTouchCurrentlyActive();
  }
}
