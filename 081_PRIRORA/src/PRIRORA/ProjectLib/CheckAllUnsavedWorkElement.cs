/*
 * Creates one child work element per proxy client to check that client for unsaved data, then runs
 * those children one after another, in ChildList order.
 */
using System.Collections.Generic;

namespace PRIRORA.ProjectLib
{
  public class CheckAllUnsavedWorkElement : WorkElement
  {
    public CheckAllUnsavedWorkElement (int jobId, string description, IEnumerable<ProxyClient> proxies)
      : base(jobId, description)
    {
      foreach (ProxyClient proxy in proxies)
      {
        new CheckProxyClientUnsavedWorkElement(this, $"Check unsaved proxy client {proxy.Details?.ToString()}", proxy);
      }
    }

    protected override void DoTheWork()
    {
      foreach (WorkElement we in ChildList)
      {
        we.Run();
      }
    }
  }
}
