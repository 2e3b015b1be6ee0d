/*
 * Base class for offline-config elements. It answers the offline config service's callbacks by
 * reading the name, file extension and data type from the OfflineConfigElementAttribute on the
 * concrete subclass, and by turning subclass snapshots into mementos with the serializer passed to
 * the constructor. Import deserializes a memento and hands it to LoadSnapshot; Export calls
 * TakeSnapshot and serializes the result. Each callback sets a thread debug name and clears it in
 * finally, and logs any exception to Trace, returning null, "cfg" or false instead of throwing.
 */
namespace PRIRORA.BroadcastOfflineConfig
{
  using System;

  using global::BroadcastOfflineConfig;

  using OfflineConfig.Network;
  using OfflineConfig.Network.Data;
  using OfflineConfig.Network.Serializers;

  using NetworkTypes;

  using NetworkUtils.Platform;

  using Severity;

  using UtilsLib;

  /// <summary>
  /// The class constraint lets subclasses return null from TakeSnapshot to mean there is nothing to
  /// export.
  /// </summary>
  public abstract class ConfigElement<TSnapshot> : KeepAliveService, IOfflineConfigServiceCallback
    where TSnapshot : class
  {
    private const string DefaultFileExtension = "cfg";
    private readonly MementoSerializer m_mementoSerializer;

    protected abstract void LoadSnapshot(TSnapshot snapshot);

    protected abstract TSnapshot TakeSnapshot();
    
    protected ConfigElement(MementoSerializer mementoSerializer)
    {
      m_mementoSerializer = mementoSerializer;
      // GetClientDataType runs here, in the base constructor, before the subclass constructor
      // body. A subclass without the attribute therefore throws InvalidOperationException and
      // cannot be constructed.
      this.Trace = new SeverityTraceSource("ConfigElement." + this.GetClientDataType(), System.Diagnostics.SourceLevels.Information);
    }

    protected SeverityTraceSource Trace { get; }

    protected ClientDataType GetClientDataType()
    {
      return this.GetAttributedPropertyValue(attribute => attribute.DataType);
    }
    
    private TValue GetAttributedPropertyValue<TValue>(Func<OfflineConfigElementAttribute, TValue> attributeAccessor)
    {
      // The lookup is made on the runtime instance, so it finds the attribute on the concrete
      // subclass rather than on this base class.
      var attribute = AttributeHelpers.GetAttribute<OfflineConfigElementAttribute>(this, true);
      if (attribute == null)
      {
        throw new InvalidOperationException("Subclass of " + this.GetType() + " must be attributed with " + typeof(OfflineConfigElementAttribute));
      }

      return attributeAccessor(attribute);
    }

    string IOfflineConfigServiceCallback.GetName()
    {
      try
      {
        ThreadManager.AddAndSetDebugName("ConfigElement.GetName");
        return this.GetAttributedPropertyValue(attribute => attribute.Name);
      }
      catch (Exception error)
      {
        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetName: Encountered exception: {error}");
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }

      // Reached only when the attribute lookup throws, so the caller gets a null name.
      return null;
    }

    string IOfflineConfigServiceCallback.GetFileExtension()
    {
      try
      {
        ThreadManager.AddAndSetDebugName("ConfigElement.GetFileExtension");
        // FileExtension is optional on the attribute, so a null falls back to "cfg";
        // IoDatabaseConfigElement gives "iodb" instead.
        return this.GetAttributedPropertyValue(attribute => attribute.FileExtension) ?? DefaultFileExtension;
      }
      catch (Exception error)
      {
        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"GetFileExtension: Encountered exception: {error}");
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }

      return DefaultFileExtension;
    }

    bool IOfflineConfigServiceCallback.Import(Memento memento)
    {
      var importResult = false;
      try
      {
        ThreadManager.AddAndSetDebugName("ConfigElement.Import");

        // A null memento returns false without calling LoadSnapshot.
        if (memento != null)
        {
          // The LoadSnapshot overrides throw on bad data, and the catch turns that into a false
          // result.
          LoadSnapshot(m_mementoSerializer.Deserialize<TSnapshot>(memento));
          importResult = true;
        }
      }
      catch (Exception error)
      {
        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Import: threw {0}", error);
        importResult = false;
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
      return importResult;
    }

    Memento IOfflineConfigServiceCallback.Export()
    {
      try
      {
        ThreadManager.AddAndSetDebugName("ConfigElement.Export");
        TSnapshot snapshot = TakeSnapshot();
        // A null snapshot yields a null memento rather than a serialized empty one.
        return snapshot != null ? m_mementoSerializer.Serialize(snapshot) : null;
      }
      catch (Exception error)
      {
        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Export: threw {0}", error);
        return null;
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }
  }
}
