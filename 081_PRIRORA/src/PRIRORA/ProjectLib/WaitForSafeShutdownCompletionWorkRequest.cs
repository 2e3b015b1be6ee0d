/*
 * A work request that passes one item name to a client, which then runs
 * WaitForSafeShutdownCompletion for that item.
 */
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
  [ProtoContract]
  [DataContract]
  public class WaitForSafeShutdownCompletionWorkRequest : ClientWorkRequest
  {
    public WaitForSafeShutdownCompletionWorkRequest(string itemName, string proxyTagName) : base(proxyTagName)
    {
      Description = "Wait for asynchronous tasks on item " + itemName;
      // The item name is sent as the first InputData element, and DoTheClientWork reads it back
      // from that position.
      InputData.Add(new WorkElementStringData { StringData = itemName });
    }

    private WaitForSafeShutdownCompletionWorkRequest()
    {
    }

    protected override void DoTheClientWork(IProjectClient client)
    {
      string itemName = (InputData.FirstOrDefault() as WorkElementStringData).StringData;
      client.WaitForSafeShutdownCompletion(itemName);
    }
  }
}
