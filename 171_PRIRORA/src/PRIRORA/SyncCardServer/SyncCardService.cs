/*
 * Receives calls from sync card clients over a per-session WCF service and forwards them to the
 * shared SyncCardServiceManager singleton, so each client session gets its own instance but all
 * sessions reach the same manager. Each operation converts the short surface id with
 * SurfaceId.TryParse and silently drops the call if that fails. Each operation tags the thread
 * with a debug name, clears it in finally, and logs exceptions rather than letting them reach the
 * client. MIDI and GPI input are handed to the thread pool, while subscription, timecode and
 * detection are forwarded on the calling thread.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

using PRIRORA.NetworkUtils.Platform;
using PRIRORA.NetworkTypes;
using PRIRORA.SyncCardInterface;
using PRIRORA.UtilsLib;

namespace PRIRORA.SyncCardServer
{
  /// <summary>
  /// This is the Sync Card Service.  It's associated with the SyncCardInterface.ISyncCardService interface.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]

  public class SyncCardService : KeepAliveService, ISyncCardService
  {
    private const int ServiceVersion = 2;


    /// <summary>
    /// Default constructor.
    /// </summary>
    public SyncCardService()
    {
    }


    #region we like traces
    // A trace for SyncCardService.
    private static readonly Severity.SeverityTraceSource trace = new Severity.SeverityTraceSource("SyncCardService");
    #endregion

    #region ISyncCardService
    /// <summary>
    /// Version check.  This allows a compatible client to ensure that the server it's dealing with
    /// is an appropriately-matched version.
    /// </summary>
    /// <returns>Version of the service.  Versions numbers are integers.</returns>
    public int SyncCardServiceVersion()
    {
      try
      {
        ThreadManager.AddAndSetDebugName("SyncCardService.SyncCardServiceVersion");
        // Clients compare this number against the version they expect.
        return 2;
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"SyncCardServiceVersion: Encountered exception: {ex}");
        // Zero is returned on failure so a client never mistakes an error for a real version.
        return 0;
      }
      finally
      {
        // Runs on both the normal and exception paths, so the debug name never outlives the call.
        ThreadManager.ClearDebugName();
      }
    }


    public void Subscribe(Int16 surfaceId)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("SyncCardService.Subscribe");
        // Subscribe runs inline, not through Task.Run, so the manager stores the operation context
        // of this very call. It later uses that context to call back to this client.
        if (SurfaceId.TryParse(surfaceId, out var id))
        {
          Singleton<SyncCardServiceManager>.Instance.Subscribe(id);
        }
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Subscribe: Encountered exception: {0}", ex);
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }


    public void RawMidiDataArrived(short surfaceId, RawMidiDataEventArgs rawMidiDataEventArgs)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("SyncCardService.RawMidiDataArrived");
        // Fire-and-forget: the service call returns as soon as the work is queued. The handler's
        // events are then raised on a pool thread.
        Task.Run(() =>
        {
          try
          {
            // The task runs on a different thread from the request, so it sets and clears its own
            // debug name.
            ThreadManager.AddAndSetDebugName("SyncCardService.RawMidiDataArrived.Task");
            if (SurfaceId.TryParse(surfaceId, out var id))
            {
              Singleton<SyncCardServiceManager>.Instance.RawMidiDataArrived(id, rawMidiDataEventArgs);
            }
          }
          catch (Exception ex)
          {
            // Nothing awaits this task, so an exception from the handler would go unobserved if it
            // were not logged here.
            trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, String.Format("RawMidiDataArrived: Task: Encountered exception {0}", ex));
          }
          finally
          {
            ThreadManager.ClearDebugName();
          }
        });
      }
      catch (Exception ex)
      {
        // Only failures in queuing the task reach this catch. Failures inside the task are handled
        // by the task's own catch.
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RawMidiDataArrived: Encountered exception: {0}", ex);
      }
      finally
      {
        // Clears the request thread's name right after queuing, usually before the task has
        // finished.
        ThreadManager.ClearDebugName();
      }
    }


    public void GpiInputDataArrived(short surfaceId, GpiInputDataEventArgs gpiInputDataEventArgs)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("SyncCardService.GpiInputDataArrived");
        // Same hand-off as RawMidiDataArrived.
        Task.Run(() =>
        {
          try
          {
            ThreadManager.AddAndSetDebugName("SyncCardService.GpiInputDataArrived.Task");
            if (SurfaceId.TryParse(surfaceId, out var id))
            {
              Singleton<SyncCardServiceManager>.Instance.GpiInputDataArrived(id, gpiInputDataEventArgs);
            }
          }
          catch (Exception ex)
          {
            trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, String.Format("GpiInputDataArrived: Task: Encountered exception {0}", ex));
          }
          finally
          {
            ThreadManager.ClearDebugName();
          }
        });
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GpiInputDataArrived: Encountered exception: {0}", ex);
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }


    public void TimecodeDataArrived(short surfaceId, TimecodeDataEventArgs timecodeDataEventArgs)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("SyncCardService.TimecodeDataArrived");
        // Unlike MIDI and GPI input, timecode is delivered synchronously, so the client's call
        // waits for the handler's event to be raised.
        if (SurfaceId.TryParse(surfaceId, out var id))
        {
          Singleton<SyncCardServiceManager>.Instance.TimecodeDataArrived(id, timecodeDataEventArgs);
        }
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TimecodeDataArrived: Encountered exception: {0}", ex);
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }


    public void SyncCardDetected(short surfaceId)
    {
      try
      {
        ThreadManager.AddAndSetDebugName("SyncCardService.SyncCardDetected");
        // A surface with no handler registered through AddSyncCardHandler is ignored by the
        // manager.
        if (SurfaceId.TryParse(surfaceId, out var id))
        {
          Singleton<SyncCardServiceManager>.Instance.SyncCardDetected(id);
        }
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SyncCardDetected: Encountered exception: {0}", ex);
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }
    #endregion
  }
}
