/*
 * Runs ManagerClient calls on the Dante runtime's event loop, whichever thread calls them. A call
 * made on the event loop runs directly. A call from any other thread is wrapped in a closure and
 * put on a concurrent queue, and the caller blocks until the closure has run. The runtime drains
 * that queue through the work callback registered in the constructor, and the work checker tells
 * it when anything is queued. Connecting and setting active interfaces are built on top of this by
 * polling with sleeps. Disposal also has to happen on the event loop, so any other thread hands it
 * to the runtime instead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.ConMon
{
  public class ConMonManagerClient : ManagerClient
  {
    /// <summary>
    /// Creates the trace source before any instance exists and passes it to the base class, so the
    /// base and this class log through the same source.
    /// </summary>
    static ConMonManagerClient()
    {
      sts = new SeverityTraceSource(nameof(ConMonManagerClient), SourceLevels.Information);
      ManagerClient.SetTrace(sts);
    }


    private static readonly SeverityTraceSource sts;
    /// <summary>
    /// Holds closures queued by non-event-loop threads until ProcessQueuedWork runs them on the
    /// event loop.
    /// </summary>
    private readonly ConcurrentQueue<Action> workQueue = new ConcurrentQueue<Action>();
    private readonly DanteRuntime danteRuntime;
    /// <summary>
    /// Longest time a blocked caller waits for its queued closure: 10 s per call.
    /// </summary>
    private const int WorkQueueTimeoutMilliseconds = 10000;


    /// <summary>
    /// Registers ProcessQueuedWork as the ConMon manager work callback and ConnectionPending as a
    /// work checker, so the runtime drains the queue whenever it is non-empty.
    /// </summary>
    public ConMonManagerClient(DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime, string processName)
      : base(dapiEnvironment, processName)
    {
      this.danteRuntime = danteRuntime;
      this.DanteRuntime
        .AddWorkCallback(DanteRuntime.WorkComponent.ConMonManager, ProcessQueuedWork);
      this.DanteRuntime
        .AddWorkChecker(ConnectionPending);
    }


    private DanteRuntime DanteRuntime
    {
      get { return danteRuntime; }
    }


    /// <summary>
    /// Each property getter below routes the base-class read through PerformAction, so it runs on
    /// the event loop.
    /// </summary>
    public bool SystemOptionsValid
    {
      get { return PerformAction(GetSystemOptionsValid, "SystemOptionsValid"); }
    }


    public bool SystemStateValid
    {
      get { return PerformAction(GetSystemStateValid, "SystemStateValid"); }
    }


    public DanteFacade.Version ManagerVersion
    {
      get { return PerformAction(GetManagerVersion, "ManagerVersion"); }
    }


    /// <summary>
    /// GetMaxDanteNetworks returns a ushort, which is widened to int on return.
    /// </summary>
    public int MaxDanteNetworks
    {
      get { return PerformAction(GetMaxDanteNetworks, "MaxDanteNetworks"); }
    }


    public List<ManagerInterface> AvailableInterfaces
    {
      get { return PerformAction(GetAvailableInterfaces, "AvailableInterfaces"); }
    }


    public List<ManagerInterface> ConfiguredInterfaces
    {
      get { return PerformAction(GetConfiguredInterfaces, "ConfiguredInterfaces"); }
    }


    /// <summary>
    /// Sends the request, then polls twice: first until no request is active, then until no
    /// configuration change is pending. Both polls wait one second between checks.
    /// </summary>
    public bool SetActiveInterfaces(string[] interfaceNames)
    {
      if (!PerformAction(() => base.SetActiveInterfaces(interfaceNames), "SetActiveInterfaces"))
      {
        return false;
      }

      sts.TraceEvent(TraceEventType.Verbose, 0, "Waiting for request to be accepted.");
      bool requestAccepted = false;
      // Up to 4 checks, sleeping 1000 ms after each failed check, so about 4 s at most before
      // giving up.
      for (int index = 0; index < 4; index++)
      {
        requestAccepted = !PerformAction(HasActiveRequest, "HasActiveRequest");
        if (requestAccepted)
        {
          break;
        }
        Thread.Sleep(1000);
      }
      // If the request is still active after the polling, it is cancelled so it does not stay
      // pending.
      if (!requestAccepted)
      {
        sts.TraceEvent(TraceEventType.Error, 0, "Request was not accepted. Cancelling.");
        PerformAction(CancelActiveRequest, "CancelActiveRequest");
        return false;
      }

      sts.TraceEvent(TraceEventType.Verbose, 0, "Waiting for configuration change.");
      bool confirmed = false;
      // Up to 5 checks, one second apart; the method returns false if a change is still pending
      // after the last one.
      for (int i = 0; i < 5; i++)
      {
        confirmed = !PerformAction(HasPendingConfigurationChange, "HasPendingConfigurationChange");
        if (confirmed)
        {
          break;
        }
        Thread.Sleep(1000);
      }

      return confirmed;
    }


    /// <summary>
    /// Returns immediately if already connected. Otherwise it requests a connection and polls
    /// IsConnected every 100 ms.
    /// </summary>
    public bool ConnectToServer()
    {
      if (IsConnected)
      {
        return true;
      }
      if (!RequestConnection())
      {
        sts.TraceEvent(TraceEventType.Error,
          0, "Failed to request connection of ConMon Manager client.");
        return false;
      }

      int startTime = Environment.TickCount;
      while (!IsConnected)
      {
        Thread.Sleep(100);
        int elapsedMs = Environment.TickCount - startTime;
        // Gives up once more than 1000 ms have passed. For example, after the 11th sleep about
        // 1100 ms have elapsed and the method returns false.
        if (elapsedMs > 1000)
        {
          sts.TraceEvent(TraceEventType.Error,
            0, "Failed to connect ConMon Manager client in {0} ms.", elapsedMs);
          return false;
        }
      }

      sts.TraceEvent(TraceEventType.Information,
        0, "ConMon Manager client connected in {0} ms.", Environment.TickCount - startTime);
      return true;
    }


    private bool RequestConnection()
    {
      return PerformAction(ClientConnect, "ClientConnect");
    }


    /// <summary>
    /// Disconnect is only sent while connected; calling this again later does nothing.
    /// </summary>
    public void DisconnectFromServer()
    {
      if (IsConnected)
      {
        ExecuteAction(ClientDisconnect, "ClientDisconnect");
      }
    }


    /// <summary>
    /// Despite its name, this only reports whether queued work exists; the runtime uses it as a
    /// work checker.
    /// </summary>
    private bool ConnectionPending()
    {
      return !workQueue.IsEmpty;
    }


    /// <summary>
    /// Runs queued closures until the queue is empty or the time budget is used up, leaving any
    /// remaining work for the next call. It always returns true.
    /// </summary>
    private bool ProcessQueuedWork(uint millisecondsToWork)
    {
      Stopwatch sw = Stopwatch.StartNew();
      bool workFinished = true;
      uint requestCount = 0;
      while (ConnectionPending())
      {
        // The budget is checked before each closure, so one long closure can overrun it.
        if (sw.ElapsedMilliseconds > millisecondsToWork)
        {
          workFinished = false;
          sts.TraceEvent(TraceEventType.Verbose, 0,
            "ProcessQueuedWork - yielding after {0} requests in {1} ms",
            requestCount, sw.ElapsedMilliseconds);
          break;
        }
        if (!workQueue.TryDequeue(out Action action) || action == null)
        {
          sts.TraceEvent(TraceEventType.Error, 0,
            "Unable to dequeue work action.");
          break;
        }

        // An exception from one closure is logged and the loop goes on. PerformAction's finally
        // block has already released its waiting caller.
        try
        {
          action();
        }
        catch (Exception e)
        {
          sts.TraceEvent(TraceEventType.Error, 0,
            $"Failed to invoke work action with {e}");
        }
        requestCount++;
      }
      sw.Stop();
      long elapsedMs = sw.ElapsedMilliseconds;
      // The log ends in "C" when the queue was drained and "A" when the loop stopped because the
      // budget ran out.
      if (requestCount > 0)
      {
        sts.TraceEvent(TraceEventType.Verbose, 0,
          "ProcessQueuedWork ended. {0,2} requests in {1,3} ms {2}", requestCount, elapsedMs,
          (workFinished ? "C" : "A"));
      }

      return true;
    }


    /// <summary>
    /// Cleanup must happen on the event loop. Off the loop, disposal is handed to the runtime's
    /// DestroyConMonManagerClient.
    /// </summary>
    protected override void Dispose(bool canDisposeManagedResources)
    {
      if (DanteRuntime.IsCurrentThreadEventLoop())
      {
        try
        {
          if (canDisposeManagedResources)
          {
            // The checker and callback are removed before base disposal so the runtime stops
            // calling into this instance. The finally block still disposes the base if removal
            // throws.
            DanteRuntime.RemoveWorkChecker(ConnectionPending);
            DanteRuntime.RemoveWorkCallback(DanteRuntime.WorkComponent.ConMonManager);
          }
        }
        finally
        {
          base.Dispose(canDisposeManagedResources);
        }
      }
      else
      {
        DanteRuntime.DestroyConMonManagerClient(this);
      }
    }


    /// <summary>
    /// Wraps a void action as a bool function so it can use the same PerformAction path.
    /// </summary>
    private void ExecuteAction(Action action, string actionName)
    {
      PerformAction(() =>
      {
        action();
        return true;
      }, actionName);
    }


    /// <summary>
    /// Runs the function directly on the event loop. From any other thread it queues the function
    /// and blocks until the function has run or the timeout expires.
    /// </summary>
    private T PerformAction<T>(Func<T> function, string actionName)
    {
      if (DanteRuntime.IsCurrentThreadEventLoop())
      {
        return function();
      }

      // Each call has its own event, which is signalled once its closure has finished.
      ManualResetEvent waitCompleted = new ManualResetEvent(false);

      T result = default(T);
      // The closure writes the result into the captured local that the caller returns after the
      // wait.
      workQueue.Enqueue(() =>
      {
        try
        {
          result = function();
        }
        finally
        {
          // Set in a finally block so the caller is released even when the function throws.
          waitCompleted.Set();
        }
      });

      try
      {
        // On timeout the caller gets default(T), which is false for bool and null for the lists
        // and version.
        if (!waitCompleted.WaitOne(WorkQueueTimeoutMilliseconds))
        {
          sts.TraceEvent(TraceEventType.Error, 0,
            "Timed out waiting for {0}", actionName);
        }
      }
      catch (Exception)
      {
      }

      return result;
    }


    private bool GetSystemOptionsValid()
    {
      return base.SystemOptionsValid;
    }


    private bool GetSystemStateValid()
    {
      return base.SystemStateValid;
    }


    private DanteFacade.Version GetManagerVersion()
    {
      return base.ManagerVersion;
    }


    private ushort GetMaxDanteNetworks()
    {
      return base.MaxDanteNetworks;
    }


    private List<ManagerInterface> GetAvailableInterfaces()
    {
      return base.AvailableInterfaces;
    }


    private List<ManagerInterface> GetConfiguredInterfaces()
    {
      return base.ConfiguredInterfaces;
    }
  }
}
