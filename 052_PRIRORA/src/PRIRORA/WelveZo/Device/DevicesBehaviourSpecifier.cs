namespace PRIRORA.WelveZo.Device
{
  using System;

  using PRIRORA.UtilsLib;

  /// <summary>
  /// Specifies device behaviours by delegating to a registered specifier.
  /// </summary>
  /// <seealso cref="WelveZo.Device.ISpecifiesDevicesBehaviour" />
  public class DevicesBehaviourSpecifier : ISpecifiesDevicesBehaviour
  {
    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static DevicesBehaviourSpecifier Instance
    {
      get
      {
        return instance.Value;
      }
    }

    /// <summary>
    /// Registers the specifier.
    /// </summary>
    /// <param name="specifier">The specifier.</param>
    public void RegisterSpecifier(ISpecifiesDevicesBehaviour specifier)
    {
      // Only one registration is allowed; a second call asserts, and the later specifier still
      // replaces the first.
      PriroraAssert.Assert(registeredSpecifier == null, "Provider already set.");
      registeredSpecifier = specifier;
    }

    /// <summary>
    /// Gets a value indicating whether allows offline changes.
    /// </summary>
    public bool AllowsOfflineChanges
    {
      get
      {
        // With no specifier registered, offline changes are reported as not allowed rather than
        // failing.
        return registeredSpecifier != null && registeredSpecifier.AllowsOfflineChanges;
      }
    }

    /// <summary>
    /// Currently bound specifier.
    /// </summary>
    private ISpecifiesDevicesBehaviour registeredSpecifier;

    /// <summary>
    /// Makes creation private.
    /// </summary>
    private DevicesBehaviourSpecifier()
    {
    }

    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static readonly
      Lazy<DevicesBehaviourSpecifier> instance = new Lazy<DevicesBehaviourSpecifier>(
        () => new DevicesBehaviourSpecifier());
  }
}
