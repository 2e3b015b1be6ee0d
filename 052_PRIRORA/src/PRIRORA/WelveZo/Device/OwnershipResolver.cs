namespace PRIRORA.WelveZo.Device
{
  using System;
  using System.Linq;

  using PRIRORA.WelveZo.Implementation;
  using PRIRORA.WelveZo.Ownership;
  using PRIRORA.UtilsLib;

  using ConMonDevice = DanteFacade.Browsing.Device;

  /// <summary>
  /// Resolves owner names to devices and owner ids.
  /// </summary>
  public sealed class OwnershipResolver
  {
    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static OwnershipResolver Instance
    {
      get { return instance.Value; }
    }

    /// <summary>
    /// Resolves the name to device.
    /// </summary>
    /// <param name="ownerNameString">The owner name string.</param>
    /// <returns>A device.</returns>
    public ConMonDevice ResolveNameToDevice(string ownerNameString)
    {
      var matcher = new DeviceNameMatcher();
      matcher.name = ownerNameString;
      // A null name asserts; otherwise it would match only a device whose name is null.
      PriroraAssert.Assert(matcher.name != null, "ownerNameString != null");
      // Names are compared exactly and case-sensitively; with duplicates the first valid device
      // wins, and with no match this returns null.
      return
          ConMonDevice.GetAllValidDevices()
                .FirstOrDefault(matcher.HasName);
    }
    /// <summary>
    /// Resolves the specified owner name.
    /// </summary>
    /// <param name="ownerName">Name of the owner.</param>
    /// <returns>A device ID.</returns>
    public OwnerId Resolve(OwnerName ownerName)
    {
      PriroraAssert.Assert(ownerName != null, "ownerName != null");
      // OwnerName.None maps straight to OwnerId.None without searching devices.
      if (ownerName.Equals(OwnerName.None))
      {
        return OwnerId.None;
      }

      string ownerNameString = ownerName.ToString();
      ConMonDevice milanDevice = ResolveNameToDevice(ownerNameString);
      if (milanDevice == null)
      {
        // Null, unlike OwnerId.None, means a name was given but no device currently has it.
        return null;
      }

      return milanDevice.DanteInstanceId.ToOwnerId();
    }

    /// <summary>
    /// Matches devices by name.
    /// </summary>
    private sealed class DeviceNameMatcher
    {
      public string name;

      internal bool HasName(ConMonDevice device)
      {
        return device.Name == name;
      }
    }

    /// <summary>
    /// Initialises a new instance of the <see cref="OwnershipResolver"/> class.
    /// </summary>
    public OwnershipResolver() { }

    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static readonly Lazy<OwnershipResolver> instance = new Lazy<OwnershipResolver>(() => new OwnershipResolver());
  }
}
