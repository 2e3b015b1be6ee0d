namespace PRIRORA.BroadcastOfflineConfig
{
  using System.ComponentModel.Composition;
  using System.Diagnostics;

  using OfflineConfig.Network;
  using OfflineConfig.Network.Client;
  using OfflineConfig.Network.Serializers;

  using IONet;

  using NetworkTypes;

  /// <summary>
  /// The I/O Database configuration element that's used by the config load/save dialogs.
  /// </summary>
  [OfflineConfigElement("I/O Database", FileExtension = "iodb", DataType = ClientDataType.AudioDatabase)]
  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export(typeof(IOfflineConfigServiceCallback))]
  internal sealed class IoDatabaseConfigElement : ConfigElement<Snapshot>
  {
    /// <summary>
    /// MEF creates this single shared instance through the private constructor; the base type needs
    /// the class attribute to build its trace source name.
    /// </summary>
    private IoDatabaseConfigElement()
      : base(new MementoSerializer(new DataContracts()))
    {
      // The connector is not stored here, so any registration it makes is what keeps this element
      // reachable.
      new OfflineConfigServiceCallbackConnector(this, GetClientDataType());
    }

    /// <summary>
    /// Loads the specified I/O DB snapshot.
    /// </summary>
    protected override void LoadSnapshot(Snapshot snapshot)
    {
      // Throwing here is caught by the base Import, which logs it and reports a failed import.
      if (snapshot == null)
      {
        Trace.TraceEvent(TraceEventType.Error, 0, "LoadSnapshot: null IONet snapshot.");
        throw new System.NullReferenceException("Null I/O Database snapshot");
      }

      // Existing snapshottable data is cleared first so the incoming snapshot is not merged with
      // the current I/O database.
      Trace.TraceEvent(TraceEventType.Information, 0, "Offline Config system is clearing snapshottable IONet data before loading a snapshot.");
      // Clear the NetManager snapshotter because our source is not Pre-Configure.
      NetManager.Instance.Snapshotter.ClearSnapshotableData();

      Trace.TraceEvent(TraceEventType.Information, 0, "Attempting to load IONet snapshot provided by the Offline Config system.");
      // A false result is logged and thrown, so Import reports a failed import to the caller.
      if (NetManager.Instance.Snapshotter.PreConfigureFromAndLoadSnapshot(snapshot))
      {
        Trace.TraceEvent(TraceEventType.Information, 0, "Finished loading IONet snapshot obtained from the import/export system; snapshot ID is now {0}.", NetManager.Instance.Snapshotter.SnapshotId);
      }
      else
      {
        Trace.TraceEvent(TraceEventType.Error, 0, "LoadSnapshot: failed to load IONet snapshot.");
        throw new System.InvalidOperationException("Failed to load I/O Database snapshot");
      }
    }

    /// <summary>
    /// Takes an I/O Database snapshot.
    /// </summary>
    protected override Snapshot TakeSnapshot()
    {
      ulong snapshotId;
      Snapshot snapshot = NetManager.Instance.Snapshotter.GetCurrentSnapshot(out snapshotId);
      // Returning null makes Export produce no memento rather than serialising an empty snapshot.
      if (snapshot == null)
      {
        Trace.TraceEvent(TraceEventType.Error, 0, "TakeSnapshot: failed to obtain snapshot from IONet.");
        return null;
      }

      Trace.TraceEvent(TraceEventType.Verbose, 0, "TakeSnapshot: returning snapshot with ID {0}.", snapshotId);
      return snapshot;
    }
  }
}
