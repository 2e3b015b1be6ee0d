namespace PRIRORA.BroadcastOfflineConfig
{
  using System.ComponentModel.Composition;
  using System.Diagnostics;

  using OfflineConfig.Network;
  using OfflineConfig.Network.Client;
  using OfflineConfig.Network.Serializers;

  using DanteHC.Bridge.Config;

  using AudioServer.SystemCapabilities;

  using NetworkTypes;

  using UtilsLib;

  /// <summary>
  /// The Tempest Engine configuration element that is used by the config load/save dialogs.
  /// </summary>
  [OfflineConfigElement("Tempest Engine Config", FileExtension = "tengcfg", DataType = ClientDataType.TempestEngine)]
  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export(typeof(IOfflineConfigServiceCallback))]
  internal sealed class TempestEngineConfigElement : ConfigElement<TempestEngineSnapshot>
  {
    private TempestEngineConfigElement()
      : base(new MementoSerializer(new DataContracts()))
    {
      new OfflineConfigServiceCallbackConnector(this, GetClientDataType());
    }

    /// <summary>
    /// Loads the provided Tempest Engine snapshot.
    /// </summary>
    protected override void LoadSnapshot(TempestEngineSnapshot snapshot)
    {
      // Both parts below are optional, so a snapshot with neither part set loads nothing yet still
      // counts as success.
      if (snapshot == null)
      {
        Trace.TraceEvent(TraceEventType.Error, 0, "LoadSnapshot: null TempestEngineSnapshot.");
        throw new System.NullReferenceException("Null Tempest Engine Config snapshot");
      }

      Trace.TraceEvent(TraceEventType.Information, 0, "Attempting to load Tempest Engine snapshot provided by the Offline Config system:\n{0}", snapshot);

      // Offline config to set Dante HC Configuration and send them to Devices and Dante lib
      GlobalConfiguration conf = snapshot.DanteHcConfiguration;
      if (conf != null)
      {
        Trace.TraceEvent(TraceEventType.Information, 0, "Offline config is setting the Dante HC configuration to {0}.", conf);
        // Only the devices keyed by port number are copied across, not the whole configuration
        // object.
        HcDevicesConfigurationProvider.GlobalConfiguration.OverwriteWith(conf.DevicesByPortNumber);
      }

      // Offline config to set Device System Model and notify server components
      Model model = snapshot.SystemModel;
      // Unspecified means that no model was saved, so the current model is kept.
      if (model != Model.Unspecified)
      {
        Trace.TraceEvent(TraceEventType.Information, 0, "Offline config is setting the model to {0}.", model.ToDescription());
        Singleton<SystemModel>.Instance.SetModel(model);
      }
    }

    /// <summary>
    /// Takes an Tempest Engine snapshot.
    /// </summary>
    /// <returns>
    /// Snapshot of Tempest Engine from Dante HC Configuration and Device Model.
    /// </returns>
    protected override TempestEngineSnapshot TakeSnapshot()
    {
      // Get Device's Model
      Model systemModel = Singleton<SystemModel>.Instance.CurrentModel;

      // Get Dante HC Configuration
      GlobalConfiguration danteHcConfiguration = HcDevicesConfigurationProvider.GlobalConfiguration;
      // Without a Dante HC configuration no snapshot is made at all, even though the model is
      // known.
      if (danteHcConfiguration == null)
      {
        Trace.TraceEvent(TraceEventType.Error, 0, "TakeSnapshot: failed to obtain Dante HC configuration.");
        return null;
      }

      TempestEngineSnapshot snapShot = new TempestEngineSnapshot(systemModel, danteHcConfiguration);
      Trace.TraceEvent(TraceEventType.Verbose, 0, "TakeSnapshot: returning {0}.", snapShot);
      return snapShot;
    }
  }
}
