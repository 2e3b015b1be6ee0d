/*
 * Data contract carrying the system model and Dante HC configuration for the Tempest Engine
 * element. KnownType lets the serializer handle the GlobalConfiguration member.
 */
namespace PRIRORA.BroadcastOfflineConfig
{
  using System.Runtime.Serialization;
  using System.Text;

  using NetworkTypes;

  using DanteHC.Bridge.Config;

  [DataContract]
  [KnownType(typeof(GlobalConfiguration))]
  internal sealed class TempestEngineSnapshot
  {
    public TempestEngineSnapshot(Model systemModel, GlobalConfiguration danteHcConfiguration)
    {
      SystemModel = systemModel;
      DanteHcConfiguration = danteHcConfiguration;
    }
    
    [DataMember]
    public Model SystemModel { get; private set; }

    [DataMember]
    public GlobalConfiguration DanteHcConfiguration { get; private set; }

    public override string ToString()
    {
      // The cast to object lets ?? substitute the text "NULL" when no configuration is set, giving
      // output such as "...[Dante HC config: NULL]".
      return new StringBuilder().Append("TempestEngineSnapshot")
        .Append("[System Model: ")
        .Append(SystemModel)
        .Append("]")
        .Append("[Dante HC config: ")
        .Append((object)DanteHcConfiguration ?? "NULL")
        .Append("]")
        .ToString();
    }
  }
}
