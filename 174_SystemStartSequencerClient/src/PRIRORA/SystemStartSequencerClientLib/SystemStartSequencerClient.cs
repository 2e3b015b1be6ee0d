using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.UtilsLib;

namespace PRIRORA.SystemStartSequencerClientLib
{
     /// <summary>
     /// Class for sending progress to our System Start Sequencer (SSS) Duplex Service running in another process.
     /// It is a singleton class for use by apps - see <see cref="SystemStartSequencerClient.Instance"/>.
     /// Call the <see cref="Load"/> method to load it.
     /// send the start progress at appropriate time and close progress at the time your app has finished starting up.
     /// The static <see cref="IsStartedUsingSss"/> property can be checked to know if your app is being started by the
     /// system start sequencer. If not, start progress is only raised locally. It will not be sent to the SSS.
     /// To be told when the SSS wants to close your app, pass the close handlers to the <see cref="Load"/> method.
     /// </summary>
     public sealed class SystemStartSequencerClient : RunableThread
     {
          #region Fields
          private const int PING_INTERVAL_MS = 3 * 1000;
          private const int GUI_TESTING_START_DELAY_MS = 2 * 60 * 1000; // Two minutes
          private const int DUMP_STACK_TIMEOUT_MS = 5 * 1000;
          private static readonly SeverityTraceSource tracer = new SeverityTraceSource("SystemStartSequencerClient", System.Diagnostics.SourceLevels.Information);
          private readonly object lockObj = new object();
          private ISystemStartSequencer systemStartSequencerClient;
          private readonly ISystemStartSequencerCallback systemStartSequencerCallback;
          private bool hasGui;
          private Action exitTask;
          private Action exitConfirmedTask;
          private Task myTask;
          private Task myTask2;
          private int lastStartProgressSent = 0;
          private int lastCloseProgressSent = 0;
          private bool dumpingStack = false;
          private bool exitRequestReceived = false;
          private bool exitConfirmedReceived = false;
          private bool gcDumpRequested = false;
          private bool stopPings = false;
          private bool stopPingsGui = false;
          private int guiTestingStartDelayMs = GUI_TESTING_START_DELAY_MS;
          private bool guiIsResponsive = true;
          #endregion Fields

          #region Constructor & Singleton Machinery
          // Singleton machinery. The only public way to get to it is via the Instance property.
          private static readonly Lazy<SystemStartSequencerClient> instance =
               new Lazy<SystemStartSequencerClient>(() => new SystemStartSequencerClient());

          /// <summary>
          /// Runs on the first Instance access. Callbacks are bound before any channel exists,
          /// because every channel made in CreateIfNeedBe reuses this callback object.
          /// </summary>
          private SystemStartSequencerClient()
          {
               systemStartSequencerCallback = new SystemStartSequencerCallback(
                    () => ExitRequested(),
                    () => GetStackDump(),
                    () => ExitConfirmed(),
                    (percent) => ProgressChanged(percent),
                    (args) => RaiseDetailedProgressReceived(args),
                    () => RaiseBringToFrontRequestReceived(),
                    () => RaiseResetWindowAttributesRequestReceived()
               );
               // A failed SessionEnding subscription is logged and construction carries on, so the
               // client still works without the shutdown dump.
               try
               {
                    SystemEvents.SessionEnding += OnSystemEventsOnSessionEnding;
               }
               catch (Exception exception)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Could not subscribe to SessionEnding event because {0}", exception);
               }
               GarbageTest.HighMemoryUse += OnGarbageTestOnHighMemoryUse;
               GarbageTest.MaximumMemoryUseExceeded += OnGarbageTestOnMaximumMemoryUseExceeded;
               SetUpCommandLine();
               // Subscribing here means discovery events can arrive before Load. In that case
               // OurAppId is still empty and the endpoint is not reported.
               NetworkDatabase.Instance.NowDiscoverable += OnNowDiscoverable;
          }
          #endregion Constructor & Singleton Machinery

          /// <summary>
          /// Event that fires when the total start progress of this app changes.
          /// </summary>
          public event EventHandler<TotalStartProgressEventArgs> TotalStartProgressChanged;

          /// <summary>
          /// Gets the singleton instance of the SystemStartSequencerClient.
          /// </summary>
          public static SystemStartSequencerClient Instance
          {
               get { return instance.Value; }
          }

          /// <summary>
          /// Event that fires when we received DetailedProgress information
          /// </summary>
          public event EventHandler<DetailedProgressEventArgs> DetailedProgressReceived;

          /// <summary>
          /// Event that fires when sss wants us to come to front
          /// </summary>
          public event EventHandler BringToFrontRequestReceived;

          /// <summary>
          /// Event that fires when sss wants our App to reset it's window attributes
          /// </summary>
          public event EventHandler ResetWindowAttributesRequestReceived;

          #region Other events
          private void RaiseBringToFrontRequestReceived()
          {
               var eve = BringToFrontRequestReceived;
               eve?.Invoke(this, EventArgs.Empty);
          }

          private void RaiseResetWindowAttributesRequestReceived()
          {
               var eve = ResetWindowAttributesRequestReceived;
               eve?.Invoke(this, EventArgs.Empty);
          }

          private void RaiseDetailedProgressReceived(DetailedProgressEventArgs detailedProgressEventArgs)
          {
               var eve = DetailedProgressReceived;
               eve?.Invoke(this, detailedProgressEventArgs);
          }

          /// <summary>
          /// Reports our discovery endpoint to the service, then starts local discovery. The
          /// subscription and StartLocalDiscovery happen outside the lock and even if the report
          /// was skipped. This handler adds a new DeliverLocalEndpoints subscription each time it
          /// runs.
          /// </summary>
          private void OnNowDiscoverable(object sender, NowDiscoverableEventArgs nowDiscoverableEventArgs)
          {
               try
               {
                    if (IsStartedUsingSss)
                    {
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(OurAppId))
                                   {
                                        try
                                        {
                                             systemStartSequencerClient.InformLocalInformationEndpoint(OurAppId, nowDiscoverableEventArgs.LocalInformationEndpoint);
                                        }
                                        catch (Exception ex)
                                        {
                                             tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnNowDiscoverable: Failed calling InformLocalInformationEndpoint with {0}", ex.Message);
                                        }
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnNowDiscoverable: OnNowDiscoverable called but AppName is empty!");
                                   }
                              }
                         }
                         NetworkDatabase.Instance.DeliverLocalEndpoints += OnDeliverLocalEndpoints;
                         NetworkDatabase.Instance.StartLocalDiscovery();
                    }
               }
               catch (Exception ex)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnNowDiscoverable: Exception {0}", ex);
               }
          }

          /// <summary>
          /// Asks the service for the local endpoints; what the service sends back is not handled
          /// in this method.
          /// </summary>
          private void OnDeliverLocalEndpoints(object sender, EventArgs eventArgs)
          {
               try
               {
                    if (IsStartedUsingSss)
                    {
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(OurAppId))
                                   {
                                        try
                                        {
                                             systemStartSequencerClient.RequestLocalEndpoints(OurAppId);
                                        }
                                        catch (Exception ex)
                                        {
                                             tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnDeliverLocalEndpoints: Failed to request local endpoints because {0}", ex.Message);
                                        }
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnDeliverLocalEndpoints: OnDeliverLocalEndpoints called but AppName is empty!");
                                   }
                              }
                         }
                    }
                    else
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnDeliverLocalEndpoints: Not started via System Start Sequencer!");
                    }
               }
               catch (Exception ex)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnDeliverLocalEndpoints: Exception: {0}", ex);
               }
          }
          #endregion Other events

          /// <summary>
          /// Our App Name.
          /// </summary>
          public string OurAppId { get; private set; }

          /// <summary>
          /// % of start progress sent.
          /// </summary>
          public int TotalStartupProgressPercent { get; private set; }

          private void OnGarbageTestOnHighMemoryUse(object sender, EventArgs eventArgs)
          {
               // Only one GC dump is requested per process lifetime; later high-memory events are
               // ignored once the flag is set.
               if (!gcDumpRequested)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "High memory use - requesting a GC dump.");
                    RequestGCDump(OurAppId);
                    gcDumpRequested = true;
               }
          }

          /// <summary>
          /// Each time this event fires, a new restart request is sent for this app, using
          /// OurAppId, which is null until Load has been called.
          /// </summary>
          private void OnGarbageTestOnMaximumMemoryUseExceeded(object sender, EventArgs eventArgs)
          {
               tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Maximum memory use exceeded - requesting a restart.");
               RequestRestartThisApp("Maximum memory use exceeded");
          }

          /// <summary>
          /// This is a hook into the .NET Close or Shutdown windows message processing stream to enable
          /// us to get a chance to dump the stack when a shutdown is initiated by the OS or a logout is initiated
          /// by the user.
          /// </summary>
          /// <param name="sender"></param>
          /// <param name="eventArgs"></param>
          private void OnSystemEventsOnSessionEnding(object sender, SessionEndingEventArgs eventArgs)
          {
               tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Got session ending event.");
               // The dumpingStack flag keeps this from overlapping with a dump requested by the
               // service. It is a plain bool and not synchronised, so the check and set are not
               // atomic.
               if (!dumpingStack)
               {
                    dumpingStack = true;
                    try
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "#### DUMP STACK AT SYSTEM SHUTDOWN BEGINS.. ####");
                         ListThreads.ShowStackdump();
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "#### DUMP STACK AT SYSTEM SHUTDOWN COMPLETE ####");
                    }
                    catch (Exception ex)
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to dump stack because {0}", ex);
                    }
                    finally
                    {
                         // Dump runs synchronously on the SessionEnding thread. The flag is
                         // cleared in finally so that an exit waiting in WaitForDumpStack is not
                         // held for the full timeout after a failed dump.
                         ThreadManager.ClearDebugName();
                         dumpingStack = false;
                    }
               }
          }

          /// <summary>
          /// The first 100 ms sleep gives a dump that is just being started a chance to set
          /// dumpingStack before it is checked. The loop then polls until the dump clears or
          /// DUMP_STACK_TIMEOUT_MS (5000 ms) has passed, after which exit goes ahead regardless.
          /// The end time uses Environment.TickCount, so the comparison can misbehave near the tick
          /// counter's wrap-around.
          /// </summary>
          private void WaitForDumpStack()
          {
               Thread.Sleep(100);
               var endMs = Environment.TickCount + DUMP_STACK_TIMEOUT_MS;
               while (dumpingStack && (Environment.TickCount < endMs))
               {
                    Thread.Sleep(100);
               }
          }

          /// <summary>
          /// Callback from the service. The flag is set first so that a later RequestExit sees the
          /// exit is already under way and sends nothing. It waits up to 5 s for a running stack
          /// dump to finish before the app's close handler runs.
          /// </summary>
          private void ExitRequested()
          {
               exitRequestReceived = true;
               WaitForDumpStack();
               exitTask?.Invoke();
          }

          /// <summary>
          /// Callback from the service. The service is told a dump is starting before the flag is
          /// set. The dump itself runs on a pool thread, which clears the flag and reports
          /// completion, so this callback returns quickly.
          /// </summary>
          private void GetStackDump()
          {
               if (!dumpingStack)
               {
                    InformStackDumping(true);
                    dumpingStack = true;
                    PrintStacktraceToLogfile();
               }
          }

          /// <summary>
          /// Handles only the first confirmation; repeats return at once. With a begin-close
          /// handler, 0% close progress is reported and the handler is expected to report the rest.
          /// Without one, 100% is sent straight away, since nothing else would report completion.
          /// </summary>
          private void ExitConfirmed()
          {
               if (exitConfirmedReceived)
               {
                    return;
               }
               WaitForDumpStack();
               // Set before CloseProgressChanged runs, because that method drops everything until
               // the flag is true.
               exitConfirmedReceived = true;
               if (exitConfirmedTask != null)
               {
                    CloseProgressChanged(0);
                    exitConfirmedTask();
               }
               else
               {
                    CloseProgressChanged(100);
               }
          }

          /// <summary>
          /// Event args to go with the <see cref="SystemStartSequencerClient.TotalStartProgressChanged"/> event.
          /// </summary>
          public class TotalStartProgressEventArgs : EventArgs
          {
               readonly int startupPercent;

               /// <summary>
               /// Constructor.
               /// </summary>
               /// <param name="startupPercent">Start progress under consideration.</param>
               public TotalStartProgressEventArgs(int startupPercent)
               {
                    this.startupPercent = startupPercent;
               }

               /// <summary>
               /// Read the total start progress under consideration.
               /// </summary>
               public int StartupPercent
               {
                    get { return startupPercent; }
               }
          }

          /// <summary>
          /// Raised on whichever thread delivers the callback or call, so WPF subscribers must
          /// marshal to the UI thread themselves.
          /// </summary>
          private void ProgressChanged(int percent)
          {
               TotalStartupProgressPercent = percent;
               var eve = TotalStartProgressChanged;
               eve?.Invoke(this, new TotalStartProgressEventArgs(percent));
          }

          /// <summary>
          /// Start progress is monotonic and capped: a value below the last one accepted or above
          /// 100 is logged and dropped. For example, 10 then 40 then 30 sends only 10 and 40. The
          /// send is chained onto myTask, so sends reach the service in acceptance order on a pool
          /// thread and the caller never blocks on IPC.
          /// </summary>
          private void StartProgressChanged(int percent)
          {
               var args = new StartProgressChangedEventArgs(this, percent);
               // Negative values are rejected only if they fall below lastStartProgressSent, which
               // starts at 0, so the first value must be 0 or more.
               if (args.Percent < lastStartProgressSent)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Not sending progress {0} as last sent was {1}", args.Percent, lastStartProgressSent);
                    return;
               }
               else if (args.Percent > 100)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Not sending progress {0} as larger than 100", args.Percent);
                    return;
               }
               lastStartProgressSent = args.Percent;
               if (myTask == null)
               {
                    // The first send starts the chain; each later one is a continuation of the
                    // previous task, which serialises the sends.
                    myTask = Task.Run(() => args.CheckSendStart());
               }
               else
               {
                    // ContinueWith runs whether the previous send faulted or not. DoStartProgress
                    // catches its own exceptions, so one failed send does not break the chain.
                    myTask = myTask.ContinueWith(args.DoWork);
               }
          }

          /// <summary>
          /// Close progress is sent only after the service has confirmed exit (ExitConfirmed sets
          /// exitConfirmedReceived). Before that, every value, including the test command's 44, is
          /// silently dropped. After confirmation the same rules apply as for start progress:
          /// monotonic, at most 100, and serialised on myTask2.
          /// </summary>
          private void CloseProgressChanged(int percent)
          {
               var args = new StartProgressChangedEventArgs(this, percent);
               if (!exitConfirmedReceived)
               {
                    return;
               }
               if (args.Percent < lastCloseProgressSent)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Not sending progress {0} as last sent was {1}", args.Percent, lastCloseProgressSent);
                    return;
               }
               else if (args.Percent > 100)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Not sending progress {0} as larger than 100", args.Percent);
                    return;
               }
               lastCloseProgressSent = args.Percent;
               if (myTask2 == null)
               {
                    myTask2 = Task.Run(() => args.CheckSendClose());
               }
               else
               {
                    myTask2 = myTask2.ContinueWith(args.DoWork2);
               }
          }

          /// <summary>
          /// Whether your app has been started using the Systen Start Sequencer.
          /// If so, your app will already have a reference to thsi class (a singleton one) and
          /// you may call <see cref="SystemStartSequencerClient.SendStartProgressIfStartedBySss"/>
          /// and <see cref="SendCloseProgressIfStartedBySss"/> appropriately too.
          /// </summary>
          public static bool IsStartedUsingSss
          {
               get
               {
                    // Reads the process command line on every access: the app counts as started by
                    // the sequencer only if one argument is exactly "-ssss". The match is case
                    // sensitive.
                    return System.Environment.GetCommandLineArgs().Any(f => f == "-ssss");
               }
          }

          /// <summary>
          /// Send a start progress, but only of if your app was started using the SSS.
          /// Otherwise the progress is only raised locally via <see cref="TotalStartProgressChanged"/>.
          /// </summary>
          /// <param name="percent">Percent value to send</param>
          public static void SendStartProgressIfStartedBySss(int percent)
          {
               // Outside the sequencer the percent is raised locally with no range or ordering
               // checks. Inside it, nothing is raised locally here; TotalStartProgressChanged
               // fires only when the service calls back with a total.
               if (IsStartedUsingSss)
               {
                    Instance.StartProgressChanged(percent);
               }
               else
               {
                    Instance.ProgressChanged(percent);
               }
          }

          /// <summary>
          /// Send a close progress, but only of if your app was started using the SSS.
          /// </summary>
          /// <param name="percent">Percent value to send</param>
          public static void SendCloseProgressIfStartedBySss(int percent)
          {
               if (IsStartedUsingSss)
               {
                    Instance.CloseProgressChanged(percent);
               }
          }

          /// <summary>
          /// True for a channel that is usable or can still be opened implicitly. A Faulted,
          /// Closing or Closed channel is reported as not open, and callers skip the call instead
          /// of throwing.
          /// </summary>
          private bool HasClientBeenCreatedAndIsOpen()
          {
               return
                    systemStartSequencerClient != null &&
                    (((IChannel)systemStartSequencerClient).State == CommunicationState.Created ||
                     ((IChannel)systemStartSequencerClient).State == CommunicationState.Opened);
          }

          /// <summary>
          /// Runs on a pool thread from the continuation chain. The channel is created here if
          /// needed, and the call is made inside the lock so it cannot race a fault handler that is
          /// swapping the channel.
          /// </summary>
          private void DoStartProgress(int percent)
          {
               try
               {
                    ThreadManager.AddAndSetDebugName("StartProgressTask");
                    lock (lockObj)
                    {
                         CreateIfNeedBe();
                         if (HasClientBeenCreatedAndIsOpen())
                         {
                              if (!string.IsNullOrWhiteSpace(OurAppId))
                              {
                                   systemStartSequencerClient.StartProgress(OurAppId, Environment.Is64BitProcess, percent);
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StartProgressTask: attempt to call StartProgress with empty AppName");
                              }
                         }
                    }
               }
               catch (Exception ex)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "StartProgressTask: error sending start progress: {0}", ex);
               }
               finally
               {
                    ThreadManager.ClearDebugName();
               }
          }

          private void DoCloseProgress(int percent)
          {
               try
               {
                    ThreadManager.AddAndSetDebugName("CloseProgressTask");
                    lock (lockObj)
                    {
                         CreateIfNeedBe();
                         if (HasClientBeenCreatedAndIsOpen())
                         {
                              if (!string.IsNullOrWhiteSpace(OurAppId))
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Sending close progress of {0}%", percent);
                                   systemStartSequencerClient.CloseProgress(OurAppId, Environment.Is64BitProcess, percent);
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CloseProgressTask: attempt to call CloseProgress with empty AppName");
                              }
                         }
                    }
               }
               catch (Exception ex)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CloseProgressTask: error sending close progress: {0}", ex);
               }
               finally
               {
                    ThreadManager.ClearDebugName();
               }
          }

          /// <summary>
          /// Let the SSS know that an error occurred.
          /// This method simply starts a new task before calling <see cref="FlagError"/>
          /// therefore it is quick to return from.
          /// </summary>
          /// <param name="ex"></param>
          public void FlagErrorAsync(Exception ex)
          {
               // Fire-and-forget: the exception goes in as task state and EndNow casts it back. A
               // null exception becomes "No exception information" in FlagError.
               new Task(EndNow, ex)
                    .Start();
          }

          /// <summary>
          /// This *waits* until all our attempts at sending have been made.
          /// Prefer to use the <see cref="FlagErrorAsync"/> method if it is OK for us
          /// to return while the info is still being sent.
          /// Can be slow at returning if the communication layer is delayed or deadlocked.
          /// </summary>
          /// <param name="ex"></param>
          public void FlagError(Exception ex)
          {
               // Blocks the caller for the whole IPC call while holding lockObj, so pings and
               // other sends wait behind it.
               try
               {
                    lock (lockObj)
                    {
                         CreateIfNeedBe();
                         if (HasClientBeenCreatedAndIsOpen())
                         {
                              if (!string.IsNullOrWhiteSpace(OurAppId))
                              {
                                   try
                                   {
                                        // The full ToString, including the stack trace, is sent,
                                        // not just the message.
                                        systemStartSequencerClient.FlagError(OurAppId, (ex != null) ? ex.ToString() : "No exception information");
                                   }
                                   catch (Exception ex2)
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FlagError: Failed calling FlagError with {0}", ex2.Message);
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FlagError: attempt to call FlagError with empty AppName");
                              }
                         }
                    }
               }
               catch (Exception ex2)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FlagError: Exception {0}", ex2);
               }
          }

          private void EndNow(object exception)
          {
               var ex = exception as Exception;
               try
               {
                    ThreadManager.AddAndSetDebugName("FlagErrorTask");
                    FlagError(ex);
               }
               catch (Exception ex2)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "FlagErrorTask: error sending error information: {0}", ex2);
               }
               finally
               {
                    ThreadManager.ClearDebugName();
               }
          }

          /// <summary>
          /// Adds a IP address to be connected to
          /// </summary>
          /// <param name="ipAddress">IP Address</param>
          /// <param name="slot">The slot</param>
          public void AddConnectedRemoteClient(string ipAddress, int slot)
          {
               tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "AddConnectedRemoteClient: Add new connected client ({0})", ipAddress);

               // Runs synchronously on the caller's thread, unlike the Task.Run request methods
               // below. A null or empty address is passed to the service unchecked.
               try
               {
                    lock (lockObj)
                    {
                         CreateIfNeedBe();
                         if (HasClientBeenCreatedAndIsOpen())
                         {
                              systemStartSequencerClient.AddConnectedRemoteClient(ipAddress, slot);
                         }
                         else
                         {
                              tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                   "AddConnectedRemoteClient: Cannot AddConnectedRemoteClient as client is not created and opened.");
                         }
                    }
               }
               catch (Exception ex)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AddConnectedRemoteClient: error sending add client request: {0}", ex);
               }
               finally
               {
                    // Clears a debug name this method never set, so whatever name the calling
                    // thread had is removed.
                    ThreadManager.ClearDebugName();
               }
          }

          /// <summary>
          /// Remove a IP address to be connected to
          /// </summary>
          /// <param name="ipAddress">IP Address</param>
          public void RemoveConnectedRemoteClient(string ipAddress)
          {
               tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "RemoveConnectedRemoteClient: Remove connected client ({0})", ipAddress);

               try
               {
                    lock (lockObj)
                    {
                         CreateIfNeedBe();
                         if (HasClientBeenCreatedAndIsOpen())
                         {
                              systemStartSequencerClient.RemoveConnectedRemoteClient(ipAddress);
                         }
                         else
                         {
                              tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                   "RemoveConnectedRemoteClient: Cannot RemoveConnectedRemoteClient as client is not created and opened.");
                         }
                    }
               }
               catch (Exception ex)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                         "RemoveConnectedRemoteClient: error sending add client request: {0}", ex);
               }
               finally
               {
                    ThreadManager.ClearDebugName();
               }
          }

          /// <summary>
          /// Request a GC dump from a particular app.
          /// </summary>
          /// <param name="appId">The App Id of the app which you would like the dump request to be conveyed to. This is the App ID
          /// as specified in the startup xml file (in Apps directory) for the app in question. If you provide the name
          /// of an other app, the SSS will ignore the request. Your app's App Id is available from the SSS as the
          /// <value>OurAppId</value> property on the <see cref="Instance"/> property.</param>
          private void RequestGCDump(string appId)
          {
               // Runs off the caller's thread. The appId is checked only after the channel is
               // created, so an empty id still builds a channel.
               Task.Run(() =>
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                         "RequestGcDump: Request GC dump of AppId \"{0}\"", appId);
                    try
                    {
                         ThreadManager.AddAndSetDebugName("RequestGcDump");
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(appId))
                                   {
                                        systemStartSequencerClient.RequestGcDump(appId);
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestGcDump: attempt to call RequestGcDump with empty AppId");
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "RequestGcDump: Cannot RequestGcDump as client is not created and opened.");
                              }
                         }
                    }
                    catch (Exception ex)
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestGcDump: error sending GC dump request: {0}", ex);
                    }
                    finally
                    {
                         ThreadManager.ClearDebugName();
                    }
               });
          }

          /// <summary>
          /// Request a complete stack dump from all apps.
          /// </summary>
          public void RequestCompleteStackDump()
          {
               tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "RequestCompleteStackDump: Request Stack dump of all Apps");
               try
               {
                    lock (lockObj)
                    {
                         CreateIfNeedBe();
                         if (HasClientBeenCreatedAndIsOpen())
                         {
                              systemStartSequencerClient.RequestCompleteStackDump();
                         }
                         else
                         {
                              tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                   "RequestCompleteStackDump: Cannot RequestCompleteStackDump as client is not created and opened.");
                         }
                    }
               }
               catch (Exception ex)
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                         "RequestCompleteStackDump: error sending Complete Stack dump request: {0}", ex);
               }
               finally
               {
                    ThreadManager.ClearDebugName();
               }
          }

          /// <summary>
          /// Request that a particular app be restarted.
          /// </summary>
          /// <param name="appId">The App Id of the app which you would like the restart request to be conveyed to. This is the App ID
          /// as specified in the startup xml file (in Apps directory) for the app in question. If you provide the name
          /// of an other app, the SSS will ignore the request. Your app's App Id is available from the SSS as the
          /// <value>OurAppId</value> property on the <see cref="Instance"/> property.</param>
          /// <param name="reason">The reason for the restart</param>
          public void RequestRestart(string appId, string reason)
          {
               // Queued on the thread pool, so restart requests can reach the service out of order
               // relative to other requests.
               Task.Run(() =>
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                         "RequestRestart: Request restart with AppId \"{0}\" because \"{1}\"", appId, reason);
                    try
                    {
                         ThreadManager.AddAndSetDebugName("RequestRestart");
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(appId))
                                   {
                                        systemStartSequencerClient.RequestRestart(appId, reason);
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestRestart: attempt to call RequestRestart with empty AppId");
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "RequestRestart: Cannot RequestRestart as client is not created and opened.");
                              }
                         }
                    }
                    catch (Exception ex)
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                              "RequestRestart: error sending restart request: {0}", ex);
                    }
                    finally
                    {
                         ThreadManager.ClearDebugName();
                    }
               });
          }

          /// <summary>
          /// Request that this app be restarted.
          /// </summary>
          /// <param name="reason">The reason for the restart</param>
          public void RequestRestartThisApp(string reason)
          {
               RequestRestart(OurAppId, reason);
          }

          /// <summary>
          /// Request that a particular app reset it's window attributes.
          /// </summary>
          /// <param name="targetedAppId">The App Id of the app which should reset it's window attributes. This is the App ID
          /// as specified in the startup xml file (in Apps directory) for the app in question. If you provide the name
          /// of an other app, the SSS will ignore the request. Your app's App Id is available from the SSS as the
          /// <value>OurAppId</value> property on the <see cref="Instance"/> property.</param>
          public void ResetWindowAttributes(string targetedAppId)
          {
               Task.Run(() =>
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                         "ResetWindowAttributes: Request the app " + targetedAppId + " reset it's window attributes.");
                    try
                    {
                         ThreadManager.AddAndSetDebugName("ResetWindowAttributes");
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(targetedAppId))
                                   {
                                        // The first argument is the requesting app (ours) and the
                                        // second is the target, as with StartApp, StopApp and
                                        // BringAppToFront below. A null OurAppId before Load is
                                        // sent as is.
                                        systemStartSequencerClient.ResetWindowAttributes(OurAppId, targetedAppId);
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "ResetWindowAttributes: Attempt to call ResetWindowAttributes with empty " + targetedAppId);
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "ResetWindowAttributes: Cannot call ResetWindowAttributes as client is not created and opened.");
                              }
                         }
                    }
                    catch (Exception ex)
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                              "ResetWindowAttributes: " + String.Format("Error sending {0} request: {1}", "ResetWindowAttributes", ex));
                    }
                    finally
                    {
                         ThreadManager.ClearDebugName();
                    }
               });
          }

          /// <summary>
          /// Request the SSS to first look in it's config file for an Apps xml file by the name AppId.xml.
          /// If it finds it, from the settings in there it searches for it's executable and attempts to locate
          /// the EXE (using Environment Variables listed in the Apps xml file for that app). If the EXE is
          /// found it launches it.
          /// </summary>
          /// <param name="appIdToStart">The App Id of the app which you would like the start request to be conveyed to. This is the App ID
          /// as specified in the startup xml file (in Apps directory) for the app in question. If you provide the name
          /// of an other app, the SSS will ignore the request. Your app's App Id is available from the SSS as the
          /// <value>OurAppId</value> property on the SSS.Instance object in your cs file.</param>
          /// <param name="launchArgs">Can be empty if you have no catered for specific args in your xml file, but
          /// otherwise, it can be a list of CommandLineArgAndActionPairs. In this case, if the SSS finds an arg
          /// in the launcArgs that is in your settings file (your Apps xml file), then the appropriate actions for
          /// that arg will be processed before starting it (such as: StopExistingAndStartNew, StartOnceOnly).</param>
          public void StartApp(string appIdToStart, List<CommandLineArgAndActionPair> launchArgs)
          {
               Task.Run(() =>
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                         "StartApp: Request start of app with AppId \"" + appIdToStart + "\"");
                    try
                    {
                         ThreadManager.AddAndSetDebugName("StartApp");
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(appIdToStart))
                                   {
                                        systemStartSequencerClient.StartApp(OurAppId, appIdToStart, launchArgs);
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StartApp: attempt to call StartApp with empty AppId");
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "StartApp: Cannot start app as client is not created and opened.");
                              }
                         }
                    }
                    catch (Exception ex)
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                              "StartApp: error sending app start request: {0}", ex);
                    }
                    finally
                    {
                         ThreadManager.ClearDebugName();
                    }
               });
          }

          /// <summary>
          /// Request the SSS to close a particular app.
          /// </summary>
          /// <param name="appIdToStop">The App Id of the app which you would like the stop request to be conveyed to. This is the App ID
          /// as specified in the startup xml file (in Apps directory) for the app in question. If you provide the name
          /// of an other app, the SSS will ignore the request. Your app's App Id is available from the SSS as the
          /// <value>OurAppId</value> property on the SSS.Instance object in your cs file.</param>
          public void StopApp(string appIdToStop)
          {
               Task.Run(() =>
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                         "StopApp: Request stop of app with AppId \"" + appIdToStop + "\"");
                    try
                    {
                         ThreadManager.AddAndSetDebugName("StopApp");
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(appIdToStop))
                                   {
                                        systemStartSequencerClient.StopApp(OurAppId, appIdToStop);
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StopApp: attempt to call StopApp with empty AppId");
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "StopApp: Cannot stop app as client is not created and opened.");
                              }
                         }
                    }
                    catch (Exception ex)
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                              "StopApp: error sending app stop request: {0}", ex);
                    }
                    finally
                    {
                         ThreadManager.ClearDebugName();
                    }
               });
          }

          /// <summary>
          /// Request the SSS to bring a particular app to the front.
          /// </summary>
          /// <param name="appIdToBringToFront">The App Id of the app which you would like the bring to front request to be conveyed to.
          /// This is the App ID as specified in the startup xml file (in Apps directory) for the app in question.
          /// If you provide the name of an other app, the SSS will ignore the request. Your app's App Id is
          /// available from the SSS as the <value>OurAppId</value> property on the SSS.Instance object in your cs file.</param>
          public void BringAppToFront(string appIdToBringToFront)
          {
               Task.Run(() =>
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                         "BringAppToFront: Request bring-to-front of app with AppId \"" + appIdToBringToFront + "\"");
                    try
                    {
                         ThreadManager.AddAndSetDebugName("BringAppToFront");
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(appIdToBringToFront))
                                   {
                                        systemStartSequencerClient.BringAppToFront(OurAppId, appIdToBringToFront);
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "BringAppToFront: attempt to call BringAppToFront with empty AppId");
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "BringAppToFront: Cannot request bring app to front as client is not created and opened.");
                              }
                         }
                    }
                    catch (Exception ex)
                    {
                         tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                              "BringAppToFront: error sending app bring to front request: {0}", ex);
                    }
                    finally
                    {
                         ThreadManager.ClearDebugName();
                    }
               });
          }

          /// <summary>
          /// Request the SSS to perform the specified action on the specified command line arg
          /// for the app with the given App Id.
          /// </summary>
          /// <param name="appId">The App Id of the app which you would like the request to be conveyed to. This is the App ID
          /// as specified in the startup xml file (in Apps directory) for the app in question. If you provide the name
          /// of an other app, the SSS will ignore the request.</param>
          /// <param name="commandLineArg">The command line arg to be watched out for and actioned.</param>
          ///  <param name="commandLineArgActionToTake">The action to take. Pick an item from this: CommandLineArgAction.</param>
          public void ModifyAppCommandLineArg(string appId,
               string commandLineArg, CommandLineArgAction commandLineArgActionToTake)
          {
               Task.Run(() =>
               {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                         "ModifyAppCommandLineArg: Request app '" + appId + "' take the action '" +
                         commandLineArgActionToTake.ToString() + "' on the command line arg '" +
                         commandLineArg + "'");
                    try
                    {
                         ThreadManager.AddAndSetDebugName("ModifyAppCommandLineArg");
                         lock (lockObj)
                         {
                              CreateIfNeedBe();
                              if (HasClientBeenCreatedAndIsOpen())
                              {
                                   if (!string.IsNullOrWhiteSpace(appId))
                                   {
                                        systemStartSequencerClient.ModifyAppCommandLineArg(OurAppId, appId, commandLineArg, commandLineArgActionToTake);
                                   }
                                   else
                                   {
                                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ModifyAppCommandLineArg: attempt to call ModifyAppCommandLineArg with empty AppId");
                                   }
                              }
                              else
                              {
                                   tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                        "ModifyAppCommandLineArg: Cannot request ModifyAppCommandLineArg as client is not created and opened.");
                              }
                         }
						}
					catch (Exception ex)
					{
						tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
							String.Format("{0}: error sending {1} request: {2}", "ModifyAppCommandLineArg", "ModifyAppCommandLineArg", ex));
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
			   });          
		}
		/// <summary>
		/// Asynchronous, so the "dumping" and "finished" notifications are separate pool tasks and
		/// may arrive at the service in either order.
		/// </summary>
		private void InformStackDumping(bool isDumping)
		{
			Task.Run(() =>
			{
				tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
					String.Format("InformStackDumping: Inform SSS that we are stack dumping {0}", isDumping));
				try
				{
					ThreadManager.AddAndSetDebugName("InformStackDumping");
					lock (lockObj)
					{
						CreateIfNeedBe();
						if (HasClientBeenCreatedAndIsOpen())
						{
							systemStartSequencerClient.InformStackDumping(OurAppId, isDumping);
						}
						else
						{
							tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
								"InformStackDumping: Cannot inform SSS about dumping as client is not created and opened.");
						}
					}
				}
				catch (Exception ex)
				{
					tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
						"InformStackDumping: Error sending dumping status: {0}", ex);
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			});
		}
		#region Functional testing
		/// <summary>
		/// Registers the StartSequencer diagnostic level on the shared interpreter. The level is
		/// added to the interpreter before its last three commands are added to it; those commands
		/// still land in the same level object.
		/// </summary>
		private void SetUpCommandLine()
		{
			Interp commandLine = Singleton<Interp>.Instance;
			var startSequencerCmdLevel = new CmdLevel("StartSequencer", "Start Sequencer Diagnostics");

			var cmd = new Cmd("STop", "Stop sending ping messages to SSS server.", OnStop);
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("StopGui", "Stop sending ping messages to SSS server.", OnStopPingsGui);
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("Show", "Show some useful info.", OnShow);
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("RequestRestart", "Request that the SSS restart the app with the given ID", OnRequestRestart,
				new Argument[] { new MandatoryArgument("appid", "Application ID, something like CLive.FrontPanel perhaps. Case sensitive.") });
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("CTest", "Test the close percent function by sending a close percentage to the SSS", OnTestClosePercent);
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("RequestGCDump", "Request a GC Dump for the app with the given ID", OnRequestGCDump,
				new Argument[] { new MandatoryArgument("appid", "Application ID, something like CLive.FrontPanel perhaps. Case sensitive.") });
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("RequestStackDump", "Request a StackDump of all apps.", OnRequestStackDump);
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("FlagError", "Test FlagError by sending string of our choice", OnFlagError,
				new Argument[] { new MandatoryArgument("errorstring", "An error string of our choice") });
			startSequencerCmdLevel.AddCmd(cmd);

			commandLine.AddCmd(startSequencerCmdLevel);

			cmd = new Cmd("StartApp", "<appId> Request that the SSS start the app with the given ID", OnStartApp,
				new Argument[] { new MandatoryArgument("appid", "App ID of the app to start") });
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("STopApp", "<appId> Request that the SSS stop the app with the given ID", OnStopApp,
				new Argument[] { new MandatoryArgument("appid", "App ID of the app to stop") });
			startSequencerCmdLevel.AddCmd(cmd);

			cmd = new Cmd("BringToFront", "<AppId> Request that the SSS brings the app with the given ID to the front", OnBringToFront,
				new Argument[] { new MandatoryArgument("appid", "App ID of the app to bring to the front") });
			startSequencerCmdLevel.AddCmd(cmd);
		}

		private void OnBringToFront(UserArgumentValues arguments)
		{
			if (arguments.GetValueForArgument("appid", out string appid))
			{
				BringAppToFront(appid);
			}
			else
			{
				Console.WriteLine("You must provide an app ID.");
			}
		}

		private void OnStopApp(UserArgumentValues arguments)
		{
			if (arguments.GetValueForArgument("appid", out string appid))
			{
				StopApp(appid);
			}
			else
			{
				Console.WriteLine("You must provide an app ID.");
			}
		}

		private void OnStartApp(UserArgumentValues arguments)
		{
			if (arguments.GetValueForArgument("appid", out string appid))
			{
				StartApp(appid, new List<CommandLineArgAndActionPair>());
			}
			else
			{
				Console.WriteLine("You must provide an app ID.");
			}
		}

		private void OnFlagError(UserArgumentValues arguments)
		{
			// The return value is ignored; if the argument is missing, the exception is built with
			// whatever the out variable holds.
			arguments.GetValueForArgument("errorstring", out string errorString);
			Instance.FlagError(new Exception(errorString));
		}

		/// <summary>
		/// Stops only the server Ping. GUI pings go on unless StopGui is also used, and neither can
		/// be re-enabled from the command line.
		/// </summary>
		private void OnStop()
		{
			stopPings = true;
		}

		private void OnStopPingsGui()
		{
			stopPingsGui = true;
		}

		/// <summary>
		/// Dropped unless exit has already been confirmed, and then only if 44 is not below the
		/// last close percent sent.
		/// </summary>
		private void OnTestClosePercent()
		{
			CloseProgressChanged(44);
		}

		private void OnShow()
		{
			Console.WriteLine("Ping interval {0}ms", PING_INTERVAL_MS);
			Console.WriteLine("Total GuiTestingStartDelay {0}ms", GUI_TESTING_START_DELAY_MS);
			Console.WriteLine("Remaining GUI testing start delay {0}ms", guiTestingStartDelayMs);
			Console.WriteLine("GUI is responsive {0}", guiIsResponsive);
			Console.WriteLine("Has GUI {0}", hasGui);
			Console.WriteLine("Last start progress sent {0}%", lastStartProgressSent);
			Console.WriteLine("Last close progress sent {0}%", lastCloseProgressSent);
			Console.WriteLine("Dumping stack {0}", dumpingStack);
			Console.WriteLine("Stop ping {0}", stopPings);
			Console.WriteLine("Stop GUI ping {0}", stopPingsGui);
			Console.WriteLine("App name {0}", OurAppId);
		}

		/// <summary>
		/// Return value ignored: a missing appid reaches RequestRestart, which logs an empty id and
		/// sends nothing.
		/// </summary>
		private void OnRequestRestart(UserArgumentValues arguments)
		{
			arguments.GetValueForArgument("appid", out string appid);
			RequestRestart(appid, "User requested restart from the TERMINAL!");
		}

		private void OnRequestGCDump(UserArgumentValues arguments)
		{
			arguments.GetValueForArgument("appid", out string appid);
			RequestGCDump(appid);
		}

		private void OnRequestStackDump()
		{
			RequestCompleteStackDump();
		}

		private void PrintStacktraceToLogfile()
		{
			Task.Run(() =>
			{
				try
				{
					ThreadManager.AddAndSetDebugName("OnPrintStacktraceToLogfile");
					tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "#### DUMP STACK AT REQUEST OF THE SYSTEM START SEQUENCER BEGINS.. ####");
					ListThreads.ShowStackdump();
					tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "#### DUMP STACK AT REQUEST OF THE SYSTEM START SEQUENCER COMPLETE ####");
				}
				catch (Exception ex)
				{
					tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to dump stack because {0}", ex);
				}
				finally
				{
					ThreadManager.ClearDebugName();
					// Cleared before the service is told dumping ended, so a waiting exit can
					// proceed even if that notification is slow or fails.
					dumpingStack = false;
					InformStackDumping(false);
				}
			});
		}

		/// <summary>
		/// Runs on the UI thread. It only executes if the dispatcher is pumping, which is the
		/// signal that the GUI is responsive.
		/// </summary>
		private void CompleteTestingStart()
		{
			guiIsResponsive = true;
		}
		#endregion Functional testing

		#region Connection Establishment

		/// <summary>
		/// Convenience function to allow the request for exit to be sent by the app - since it has
		/// no other way to tell the SSS to request it's exit.
		/// </summary>
		public void RequestExit()
		{
			tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Requesting exit.");
			// Once the service has asked us to exit, no second request is sent. Unlike
			// RequestExitAndShutdown, failures are only logged and the caller gets no result.
			if (!exitRequestReceived)
			{
				try
				{
					lock (lockObj)
					{
						CreateIfNeedBe();
						if (HasClientBeenCreatedAndIsOpen())
						{
							systemStartSequencerClient.RequestExit(false);
						}
					}
				}
				catch (Exception ex)
				{
					tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "RequestExit: error sending exit request: {0}", ex);
				}
			}
		}

		/// <summary>
		/// Request exit of the app and shutdown of the OS.
		/// </summary>
		/// <returns></returns>
		public bool RequestExitAndShutdown()
		{
			// Returns true only when the call was made on a usable channel and did not throw.
			// False covers both a missing channel and a failed call.
			var result = false;
			tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Requesting exit and shutdown.");
			try
			{
				lock (lockObj)
				{
					CreateIfNeedBe();
					if (HasClientBeenCreatedAndIsOpen())
					{
						systemStartSequencerClient.RequestExitAndShutdown(false);
						result = true;
					}
				}
			}
			catch (Exception ex)
			{
				tracer.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "RequestExitAndShutdown: error sending exit request: {0}", ex);
				result = false;
			}
			return result;
		}
		#endregion Connection Establishment

		#region Pings to tell System Start Sequencer this app is alive
		protected override void OnRun()
		{
			// Registers the ping thread with ThreadManager from the thread itself, with no name of its own.
			ThreadManager.Add((string)null);
			// Each wait on StopEvent doubles as the ping period: a stop request ends the loop
			// within at most PING_INTERVAL_MS (3000 ms), and every pass that is not stopped sends
			// one Ping and one PingGui.
			while (!StopEvent.WaitOne(PING_INTERVAL_MS))
			{
				try
				{
					lock (lockObj)
					{
						CreateIfNeedBe();
						if (HasClientBeenCreatedAndIsOpen())
						{
							try
							{
								#region Server ping
								if (!stopPings)
								{
									var appName = OurAppId;
									if (!string.IsNullOrWhiteSpace(appName))
									{
										try
										{
											systemStartSequencerClient.Ping(appName, Environment.Is64BitProcess);
										}
										catch (Exception ex)
										{
											tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnRun: Failed to Ping System Start Sequencer because {0}", ex.Message);
										}
									}
									else
									{
										tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnRun: Attempt to call Ping with empty AppName");
									}
								}
								#endregion
								#region GUI ping
								if (guiIsResponsive && !stopPingsGui)
								{
									var appName = OurAppId;
									if (!string.IsNullOrWhiteSpace(appName))
									{
										try
										{
											systemStartSequencerClient.PingGui(appName);
										}
										catch (Exception ex)
										{
											tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnRun: Failed to PingGui System Start Sequencer because {0}", ex.Message);
										}
									}
									else
									{
										tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnRun: Attempt to call PingGui with empty AppName");
									}
								}
								#endregion

								// GUI liveness probe: for the first GUI_TESTING_START_DELAY_MS
								// (120000 ms) the counter only counts down, 3000 ms per pass, so
								// 40 passes go by before the first probe. After that each probe
								// clears guiIsResponsive and queues CompleteTestingStart on the
								// WPF dispatcher. PingGui stays suppressed until the UI thread
								// runs it, so a hung UI thread stops GUI pings while server pings
								// continue.
								if (hasGui)
								{
									if (guiTestingStartDelayMs <= 0 && guiIsResponsive)
									{
										guiIsResponsive = false;
										if (!BeginGuiProbe())
										{
											// Without an Application or Dispatcher there is
											// nothing to probe, so the flag is restored at once
											// and GUI pings carry on.
											guiIsResponsive = true;
										}
									}
									else
									{
										// Keeps decrementing only while no probe is due or a probe
										// is still outstanding; once the counter is at or below
										// zero it is not reset, so probes repeat every pass after
										// the delay.
										guiTestingStartDelayMs -= PING_INTERVAL_MS;
									}
								}
							}
							catch (Exception ex)
							{
								// Any failure in this block drops the channel. It is aborted
								// rather than closed, since Close can block or throw on a faulted
								// channel, and nulling it makes the next pass's CreateIfNeedBe
								// build a fresh one.
								tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnRun: Ping failed: " + ex);
								if (systemStartSequencerClient != null)
								{
									((IChannel)systemStartSequencerClient).Abort();
									systemStartSequencerClient = null;
								}
							}
						}
						else if (systemStartSequencerClient != null)
						{
							// A channel that reports Closed (neither Created nor Opened) means the
							// service side has gone away. Leaving the loop ends pinging for good;
							// there is no reconnect after this break.
							if (((IChannel)systemStartSequencerClient).State == CommunicationState.Closed)
							{
								tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "OnRun: client state: " + ((IChannel)systemStartSequencerClient).State.ToString() + ". Closing client ...");
								((IChannel)systemStartSequencerClient).Abort();
								systemStartSequencerClient = null;
								break;
							}
						}
					}
				}
				catch (Exception ex)
				{
					tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnRun: Main thread exception: " + ex);
				}
			}
		}

		/// <summary>
		/// Queues CompleteTestingStart on the WPF dispatcher; false without an Application or Dispatcher. Apart from
		/// OnRun, so that the ping loop of a program without WPF (under Mono) never loads it.
		/// </summary>
		private bool BeginGuiProbe()
		{
			var current = System.Windows.Application.Current;
			if (current != null && current.Dispatcher != null)
			{
				System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(CompleteTestingStart));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stops the ping thread before base disposal, so no ping runs during teardown. The channel
		/// itself is not closed here.
		/// </summary>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				// Dispose managed resources here
				StopRunning();
			}

               base.Dispose(canDisposeManagedResources);
		}

		#endregion

		#region Loading & connecting

		/// <summary>
		/// Load the Start Sequencer Client thread object and start pinging the System Start Sequencer.
		/// </summary>
		/// <param name="appName">Your app's name (AppId).</param>
		/// <param name="hasGui">Do you have a graphical interface?</param>
		/// <param name="closeHandler">Called when the SSS requests the app to exit.</param>
		/// <param name="beginCloseHandler">Called when the SSS confirms the app should exit.</param>
		public void Load(string appName, bool hasGui, Action closeHandler, Action beginCloseHandler)
		{
			// These must be set before pinging starts: every send checks OurAppId, and the GUI
			// probe depends on hasGui. Calling Load again overwrites the handlers and calls
			// StartRunning again.
			OurAppId = appName;
			this.hasGui = hasGui;
			exitTask = closeHandler;
			exitConfirmedTask = beginCloseHandler;
               StartRunning("System Start Sequencer Client");
		}
          #endregion Loading & connecting

          #region Protect against session going down

          /// <summary>
          /// Runs on a WCF thread when the channel faults. It takes the same lock as all senders,
          /// so the channel is never swapped while a call is being made on it.
          /// </summary>
          private void CommsObFaulted(object sender, EventArgs e)
          {
               tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CommsObFaulted: Aborting current client");
               lock (lockObj)
               {
                    if (systemStartSequencerClient != null)
                    {
                         ((IChannel)systemStartSequencerClient).Abort();
                         systemStartSequencerClient = null;
                    }
               }
          }

          /// <summary>
          /// Must be called with lockObj held. Every sender checks the field, creates the channel
          /// and uses it inside the same lock, so only one channel exists at a time. A Faulted
          /// channel is discarded by CommsObFaulted and rebuilt on the next call.
          /// </summary>
          private void CreateIfNeedBe()
          {
               if (systemStartSequencerClient != null)
               {
                    return;
               }

               Binding namedPipeBinding = SystemStartSequencerAddress.MakeBinding();

               var endpointAddress = new EndpointAddress(SystemStartSequencerAddress.EndpointAddress);
               // The InstanceContext wraps the single callback object created in the constructor,
               // so every channel rebuilt here routes service callbacks to the same handlers.
               var propsFac =
                    new DuplexChannelFactory<ISystemStartSequencer>(
                         new InstanceContext(systemStartSequencerCallback), namedPipeBinding, endpointAddress);
               // CreateChannel does not connect. The channel stays in the Created state until its
               // first call opens it, which is why HasClientBeenCreatedAndIsOpen accepts Created
               // as well as Opened.
               systemStartSequencerClient = propsFac.CreateChannel();
               ((IChannel)systemStartSequencerClient).Faulted += CommsObFaulted;
          }

          #endregion Protect against session going down

          // Continuation methods for sending start & close percents.
          private class StartProgressChangedEventArgs : EventArgs
          {
               private readonly SystemStartSequencerClient sssclient;
               private int percent;

               public StartProgressChangedEventArgs(SystemStartSequencerClient systemStartSequencerClient, int percent)
               {
                    sssclient = systemStartSequencerClient;
                    this.percent = percent;
               }

               internal int Percent
               {
                    get { return percent; }
               }

               internal void CheckSendStart()
               {
                    // This one goes via the SSS:
                    sssclient.DoStartProgress(percent);
               }

               /// <summary>
               /// The antecedent task is ignored, so a faulted earlier send still lets this one
               /// run.
               /// </summary>
               internal void DoWork(Task t)
               {
                    sssclient.DoStartProgress(percent);
               }

               internal void CheckSendClose()
               {
                    sssclient.DoCloseProgress(percent);
               }

               internal void DoWork2(Task t)
               {
                    sssclient.DoCloseProgress(percent);
               }
          }
     }
}
