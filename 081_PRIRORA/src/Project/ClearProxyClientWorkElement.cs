using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace Project
{
  using PRIRORA.ProjectLib;

  /// <summary>Clear a proxy client</summary>
  class ClearProxyClientWorkElement : ProxyClientWorkElement
  {
    private readonly ClearWaitBehaviour clearWaitBehaviour;

    public ClearProxyClientWorkElement(WorkElement parentElement, string description, ProxyClient proxyToClear, ClearWaitBehaviour waitBehaviour) :
      base(parentElement, description, proxyToClear)
    {
      clearWaitBehaviour = waitBehaviour;
    }

    /// <summary>
    /// Each step's description is added to feedback after it runs. A throwing step stops the
    /// sequence.
    /// </summary>
    protected override void DoTheWork()
    {
      foreach (WorkElement we in GetWorkElements())
      {
        we.Run();
        FeedbackData.Add(new WorkElementStringData { StringData = we.Info.UserDescription });
      }
    }

    /// <summary>
    /// The clear sequence is a start callback, a hidden window, the GC mode change when waiting,
    /// the item clears, then the end callback. The window is shown again last.
    /// </summary>
    private IEnumerable<WorkElement> GetWorkElements()
    {
      var list = new List<WorkElement>();

      bool waitClear = clearWaitBehaviour == ClearWaitBehaviour.WaitForAsyncTasks;
      var clearStart = waitClear ? CallbackOpType.ClearStart :
                                   CallbackOpType.PreLoadClearStart;
      list.Add(new CommandCallbackWorkElement(this, clearStart, this.Proxy.Details));
      list.Add(new ClientWorkElement(this, this.Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Load)));

      if (waitClear)
      {
        list.Add(new ClientWorkElement(this, this.Proxy, new SetInteractiveGcModeWorkRequest(Proxy.Details.TagName)));
      }

      List<ProjectItemStatusData> unsavedTempPrograms = GetItemStatuses();

      // Items are cleared in the reverse of the order returned.
      unsavedTempPrograms.Reverse();

      list.AddRange(CreateClearWorkElements(unsavedTempPrograms));

      var clearEnd = waitClear ? CallbackOpType.ClearEnd :
                                   CallbackOpType.PreLoadClearEnd;
      list.Add(new CommandCallbackWorkElement(this, clearEnd, this.Proxy.Details));

      // When waiting, the partition steps and the low latency GC mode come after the end callback,
      // which reverses the interactive mode set earlier.
      if (waitClear)
      {
        list.AddRange(CreateWaitElements(unsavedTempPrograms));
        list.Add(new ClientWorkElement(this, this.Proxy, new SetLowLatencyGcModeWorkRequest(Proxy.Details.TagName)));
      }

      list.Add(new ClientWorkElement(this, this.Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Reset)));

      return list;
    }

    private IEnumerable<ClientWorkElement> CreateClearWorkElements(IEnumerable<ProjectItemStatusData> unsavedTempPrograms)
    {
      // ToList builds every element at once, so each one is created and attached to this parent
      // before any of them runs.
      return unsavedTempPrograms.Select(CreateClearWorkElement).ToList();
    }

    private ClientWorkElement CreateClearWorkElement(ProjectItemStatusData pifsd)
    {
      return new ClientWorkElement(this, Proxy, new ClearWorkRequest(pifsd.ItemName, Proxy.Details.TagName));
    }
  }
}
