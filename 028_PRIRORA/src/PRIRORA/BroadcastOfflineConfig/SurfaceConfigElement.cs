/*
 * Offline-config element for the control-surface layout, stored as XML mementos. Export builds a
 * ConsoleHardwareConfig from the tile configs, screen configs and follow-detail tile ID held by
 * ConsoleHardwareConfigStore. Import checks that the snapshot has tiles, writes a hardware
 * configuration file for the current physical model, and posts a status-bar warning asking for a
 * restart.
 */
namespace PRIRORA.BroadcastOfflineConfig
{
  using System;

  using OfflineConfig.Network;
  using OfflineConfig.Network.Client;
  using OfflineConfig.Network.Serializers;

  using NetworkTypes;
  using MsgAssignerArgs = NetworkTypes.MsgAssignerArgs;

  using RalneRen.Platform.ConsoleHardwareConfiguration;
  using RalneRen.Platform.SettingsViewer;

  using StatusBarLib;

  /// <summary>
  /// The surface configuration element that is used by the config load/save dialogs.
  /// </summary>
  [OfflineConfigElement("Surface Config", FileExtension = "tilecfg", DataType = ClientDataType.ControlSurface)]
  public class SurfaceConfigElement : ConfigElement<ConsoleHardwareConfig>
  {
    public SurfaceConfigElement()
      : base(new MementoSerializer(new Xml()))
    {
      // The connector is not stored; it is given this element and the ControlSurface data type
      // taken from the attribute.
      new OfflineConfigServiceCallbackConnector(this, GetClientDataType());
    }

    /// <summary>
    /// Loads the provided Surface Config snapshot.
    /// </summary>
    protected override void LoadSnapshot(ConsoleHardwareConfig snapshot)
    {
      if (snapshot == null)
      {
        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LoadSnapshot: null SurfaceConfigSnapshot.");
        throw new System.NullReferenceException("Null Surface Config snapshot");
      }

      // An empty Tiles array is rejected just like a null one, so Import returns false and no file
      // is written.
      if (snapshot.Tiles == null || snapshot.Tiles.Length == 0)
      {
        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LoadSnapshot: invalid tile data was imported.");
        throw new System.InvalidOperationException("Invalid tile config data");
      }

      Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "LoadSnapshot: applying snapshot {0}", snapshot);

      var physicalModel = PhysicalModelSettingViewer.TheSettingsViewer.CurrentPhysicalModelViewer.GetValue();
      // A Tempest model is written to the file as Onyx; every other model passes through
      // unchanged.
      if (physicalModel == PhysicalModel.Tempest)
      {
        physicalModel = PhysicalModel.Onyx;
      }

      var tiles = snapshot.Tiles;
      var screens = snapshot.Screens;
      var detailTileId = snapshot.FollowDetailTileId;

      Trace.TraceEvent(
        System.Diagnostics.TraceEventType.Information,
        0,
        "Importing hardware configuration file from Offline Config Snapshot");
      // Only the tiles are validated; screens and the detail tile ID are passed through unchecked.
      ConsoleHardwareConfigStore.GenerateHardwareConfigurationFile(
      physicalModel,
      tiles,
      screens,
      detailTileId);

      StatusBar.SendMessage(
      new WarningMsgEventArgs(
        "Please restart to apply the new Surface Configuration",
        MsgAssignerArgs.StatusMessageDuration.Medium));
    }

    /// <summary>
    /// Take current Surface Config snapshot.
    /// </summary>
    /// <returns>
    /// Snapshot of Surface Config from Console Hardware Config Store.
    /// </returns>
    protected override ConsoleHardwareConfig TakeSnapshot()
    {
      var tiles = ConsoleHardwareConfigStore.GetTileConfigs();
      var screens = ConsoleHardwareConfigStore.GetScreenConfigs();
      var detailTileId = ConsoleHardwareConfigStore.GetFollowDetailTileId();

      // Only a missing tile list aborts the snapshot, and Export then returns a null memento.
      if (tiles == null)
      {
        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TakeSnapshot: failed to obtain Tiles config");
        return null;
      }

      var snapShot = new ConsoleHardwareConfig(tiles, screens, detailTileId);
      Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "TakeSnapshot: returning {0}.", snapShot);
      return snapShot;
    }
  }
}
