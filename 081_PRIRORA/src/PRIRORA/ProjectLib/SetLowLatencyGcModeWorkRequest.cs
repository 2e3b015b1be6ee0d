using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
  [ProtoContract]
  [DataContract]
  internal class SetLowLatencyGcModeWorkRequest : ClientWorkRequest
  {
    public SetLowLatencyGcModeWorkRequest()
    {
    }

    /// <summary>
    /// The proxy tag is only used in the description; this constructor does not pass it to the base
    /// constructor.
    /// </summary>
    public SetLowLatencyGcModeWorkRequest(string proxyTag)
    {
      Description = "Set low latency GC mode for " + proxyTag;
      SetCustomStatusTimeout(customStatusTimeout);
    }

    /// <summary>
    /// Seconds passed to SetCustomStatusTimeout; this request gets a longer status timeout than the
    /// default.
    /// </summary>
    private const double customStatusTimeout = 40.0;

    protected override void DoTheClientWork(IProjectClient client)
    {
      client.SetLowLatencyGcMode();
    }
  }
}
