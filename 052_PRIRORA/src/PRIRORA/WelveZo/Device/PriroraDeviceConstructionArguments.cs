namespace PRIRORA.WelveZo.Device
{
  using System.Collections.Generic;

  using PRIRORA.DanteDotNet.ConMon;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Provides the required supplementary information required for creating an
  /// <see cref="PriroraConMonDevice"/>.
  /// </summary>
  /// <seealso cref="DanteDotNet.ConMon.DeviceConstructionArguments" />
  public sealed class PriroraDeviceConstructionArguments : DeviceConstructionArguments
  {
    /// <summary>
    /// Initialises a new instance of the <see cref="PriroraDeviceConstructionArguments" />
    /// class.
    /// </summary>
    /// <param name="initialDeviceName">
    /// The name by which the device may be referenced on the network, this is subject to change
    /// over the lifetime of the device.
    /// </param>
    /// <param name="conMonClient">
    /// The <see cref="Client"/> with which this device is associated.
    /// </param>
    /// <param name="supportedDeviceContractVersions">
    /// The set of device contract versions that we will consider support for.
    /// Each of these will be queried.  If multiple versions are reported as supported,
    /// the greatest value will be used.
    /// </param>
    /// <param name="deviceContext">
    /// A caller specified context associated with the device.
    /// </param>
    public PriroraDeviceConstructionArguments(
      string initialDeviceName,
      Client conMonClient,
      HashSet<Version> supportedDeviceContractVersions,
      object deviceContext = null)
      : base(initialDeviceName, conMonClient, deviceContext)
    {
      // A null set is rejected here, so the getter below can always copy it.
      PriroraAssert.Assert(supportedDeviceContractVersions != null);
      // The caller's set is kept by reference; later changes the caller makes to it show through
      // the getter.
      supportedVersions = supportedDeviceContractVersions;
    }

    /// <summary>
    /// Gets the set of device contract versions that we will consider support for.
    /// Each of these versions will be queried.  If multiple versions are reported as supported,
    /// the greatest value will be used.
    /// </summary>
    public HashSet<Version> SupportedDeviceContractVersions
    {
      get
      {
        // Each read returns a fresh copy, so callers that add or remove versions cannot alter the
        // stored set.
        return new HashSet<Version>(supportedVersions);
      }
    }

    /// <summary>
    /// The set of device contract versions that we will consider support for.
    /// </summary>
    private readonly HashSet<Version> supportedVersions;
  }
}
