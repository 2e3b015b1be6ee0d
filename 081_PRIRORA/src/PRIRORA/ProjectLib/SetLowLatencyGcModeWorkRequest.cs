/*
 * A work request that tells one client proxy to switch to low latency garbage collection mode,
 * using a custom status timeout of 40.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
  [ProtoContract]
  [DataContract]
  internal class SetLowLatencyGcModeWorkRequest : ClientWorkRequest
  {
    /// <summary>
    /// This parameterless form leaves Description and the custom timeout unset.
    /// </summary>
    public SetLowLatencyGcModeWorkRequest()
    {
    }

    public SetLowLatencyGcModeWorkRequest(string proxyTag)
      : base(proxyTag)
    {
      Description = "Set low latency GC mode for " + proxyTag;
      SetCustomStatusTimeout(customStatusTimeout);
    }

    private const double customStatusTimeout = 40.0;

    protected override void DoTheClientWork(IProjectClient client)
    {
      client.SetLowLatencyGcMode();
    }
  }
}
