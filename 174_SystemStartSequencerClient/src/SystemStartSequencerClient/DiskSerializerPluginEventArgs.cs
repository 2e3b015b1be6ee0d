/*
 * Receives callbacks from the system start sequencer service and hands each one to the thread
 * pool, so the service's calling thread returns at once while the work runs in the background.
 * SystemStartSequencerCallback stores one Action per kind of callback, given at construction, and
 * each public callback queues a task that invokes the matching Action. Exceptions at every step
 * are written to the shared trace source rather than thrown back to the service. Only startup
 * progress updates are chained through progressTask under progressLock, so they run one after
 * another in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;

using PRIRORA.Diagnostics;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.UtilsLib;

namespace PRIRORA.SystemStartSequencerClientLib
{
	#region Callback handler for log messages and events.
	/// <summary>
	/// With UseSynchronizationContext set to false, WCF does not post these callbacks to a captured
	/// synchronisation context, and the stored actions are then invoked from thread-pool tasks.
	/// </summary>
	[CallbackBehavior(UseSynchronizationContext = false)]
	internal class SystemStartSequencerCallback : ISystemStartSequencerCallback
	{
		/// <summary>
		/// Shared by all instances; every failure message and the garbage collection timing go to
		/// this source.
		/// </summary>
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("SystemStartSequencerCallbackHandler");
		/// <summary>
		/// Guards the read-and-replace of progressTask, so two overlapping progress callbacks
		/// cannot both append to the same antecedent and lose their order.
		/// </summary>
		private readonly object progressLock = new object();
		private readonly Action closeAction;
		private readonly Action printStacktraceAction;
		private readonly Action beginCloseAction;
		private readonly Action<int> totalStartupProgressAction;
		private readonly Action<DetailedProgressEventArgs> detailedProgressAction;
		private readonly Action bringToFrontAction;
		private readonly Action resetWindowAttributesAction;

		/// <summary>
		/// Initialise with actions for all callback back types.
		/// </summary>
		public SystemStartSequencerCallback(Action captionSet, Action urlInitialized, Action generatorID, Action<int> rootManager,
			Action<DetailedProgressEventArgs> versionCache, Action previousLog, Action generatorCollection)
		{
			// Parameters are mapped by position, not by name: captionSet becomes the close action,
			// urlInitialized the stack trace action, generatorID begin-close, rootManager total
			// progress, versionCache detailed progress, previousLog bring-to-front and
			// generatorCollection reset-window. No argument is checked for null, so a null action
			// only shows up as a logged exception when its callback fires.
			closeAction = captionSet;
			printStacktraceAction = urlInitialized;
			beginCloseAction = generatorID;
			totalStartupProgressAction = rootManager;
			detailedProgressAction = versionCache;
			bringToFrontAction = previousLog;
			resetWindowAttributesAction = generatorCollection;
		}

		/// <summary>
		/// Called to say we've replied to a request from another system for a reply.
		/// </summary>
		public void Reply(string appName)
		{
			try
			{
				// The debug name is set only while the task is queued, and the finally clears it
				// so the name does not stay on the service thread after return.
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.Reply");
				// The task is discarded, not awaited, so Reply returns before anything is written;
				// the outer catch only sees failures to queue the task, while failures inside it
				// are logged by ReplyTask.
				_ = Task.Run(() => ReplyTask(appName));
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("Reply: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void ReplyTask(string appName)
		{
			try
			{
				// The task runs on a pool thread, not the caller's, so it sets its own debug name.
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.Reply");
				// Unlike the other callbacks, no stored action is invoked here; the reply is only
				// echoed to the console.
				Console.WriteLine("Reply: callback from server: " + appName + ".");
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("ReplyTask: Failed with {0}", ex));
				return;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Called to say we've closed down.
		/// </summary>
		public void Close()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.Close");
				_ = Task.Run(() => CloseTask());
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("Close: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void CloseTask()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.Close");
				// Nothing observes the discarded task, so an exception from the close action is
				// only ever seen through this catch.
				closeAction.Invoke();
				return;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("CloseTask: Failed with {0}", ex));
				return;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Called to say we should print our backtraces to the log.
		/// </summary>
		public void PrintStacktraceToLogfile()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.PrintStackTraceToLogfile");
				_ = Task.Run(() => PrintStacktraceToLogfileTask());
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("PrintStackTraceToLogfile: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void PrintStacktraceToLogfileTask()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.PrintStackTraceToLogfile");
				// Runs the stack trace action supplied as urlInitialized; any failure is logged
				// and not rethrown.
				printStacktraceAction.Invoke();
				return;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("PrintStackTraceToLogfileTask: Failed with {0}", ex));
				return;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Called to say we've asked the client to close down.
		/// </summary>
		public void BeginClose()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.BeginClose");
				_ = Task.Run(() => BeginCloseTask());
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("BeginClose: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void BeginCloseTask()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.BeginClose");
				// Runs the action supplied as generatorID; like the other task methods it returns
				// normally even when the action throws.
				beginCloseAction.Invoke();
				return;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("BeginCloseTask: Failed with {0}", ex));
				return;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		public void ForceGarbageCollection()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.ForceGarbageCollection");
				// The body is an inline lambda rather than a separate task method, but it follows
				// the same name, try and clear pattern.
				_ = Task.Run(() =>
				{
					try
					{
						ThreadManager.AddAndSetDebugName("SSSCallbackHandler.ForceGarbageCollection");
						trace.TraceEvent(TraceEventType.Error, 0, string.Format("ForceGarbageCollectionTask: Asked to force garbage collection."));
						// Environment.TickCount counts milliseconds, so the later difference is
						// the elapsed time; a start of 1000 and an end of 1250 logs 250ms.
						int startTick = Environment.TickCount;
						GarbageTest.ForceGc2("System Start Sequencer", true);
						trace.TraceEvent(TraceEventType.Error, 0, "ForceGarbageCollectionTask: Garbage collection took {0}ms", Environment.TickCount - startTick);
					}
					catch (Exception ex)
					{
						trace.TraceEvent(TraceEventType.Error, 0, string.Format("ForceGarbageCollectionTask: Failed with {0}", ex));
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
				});
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("ForceGarbageCollection: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void TotalStartupProgressAsync(int progressPercent)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.TotalStartupProgressAsync");
				// Runs as one link of the chain built in TotalStartupProgress, so earlier
				// percentages reach the action before later ones.
				totalStartupProgressAction.Invoke(progressPercent);
				return;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("TotalStartupProgressAsync: Failed with {0}", ex));
				return;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Called to inform us of the total startup progress in percent.
		/// </summary>
		public void TotalStartupProgress(int progressPercent)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.TotalStartupProgress");
				lock (progressLock)
				{
					// The first progress call starts the chain and later ones are appended as
					// continuations. If 10, 40 and 70 arrive in that order, they are delivered as
					// 10, then 40, then 70, because each lambda captures its own progressPercent.
					if (progressTask == null)
					{
						progressTask = Task.Run(() => TotalStartupProgressAsync(progressPercent));
					}
					else
					{
						// ContinueWith with default options runs whether the antecedent completed
						// or faulted, and TotalStartupProgressAsync catches its own exceptions, so
						// one failed update does not stop later ones. TaskScheduler.Default keeps
						// continuations on the thread pool.
						progressTask = progressTask.ContinueWith((antecedent) => TotalStartupProgressAsync(progressPercent), TaskScheduler.Default);
					}
				}
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("TotalStartupProgress: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Called to tell us the local endpoints hooked up to the starter.
		/// </summary>
		public void InformLocalEndpoints(List<string> localEndpoints)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.InformLocalEndpoints");
				// The lambda captures the list itself; this code makes no copy before passing it
				// to NetworkDatabase.Instance on a pool thread.
				_ = Task.Run(() =>
				{
					try
					{
						ThreadManager.AddAndSetDebugName("SSSCallbackHandler.InformLocalEndpoints");
						NetworkDatabase.Instance.InformLocalEndpoints(localEndpoints);
					}
					catch (Exception ex)
					{
						trace.TraceEvent(TraceEventType.Error, 0, string.Format("InformLocalEndpointsTask: Failed with {0}", ex));
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
				});
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("InformLocalEndpoints: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}


		/// <summary>
		/// Called to let us know that something is going on.
		/// </summary>
		public void DetailedProgress(DetailedProgressEventArgs detailedProgressEventArgs)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.DetailedProgress");
				_ = Task.Run(() =>
				{
					try
					{
						ThreadManager.AddAndSetDebugName("SSSCallbackHandler.DetailedProgress");
						// These tasks are not chained like total progress, so two detailed updates
						// may reach the action concurrently or out of order.
						detailedProgressAction.Invoke(detailedProgressEventArgs);
						return;
					}
					catch (Exception ex)
					{
						trace.TraceEvent(TraceEventType.Error, 0, string.Format("DetailedProgressTask: Failed with {0}", ex));
						return;
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
				});
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("DetailedProgress: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Called to tell the (blasting mad) operator that the system starter window would really like to be seen.
		/// </summary>
		public void BringToFront()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.BringToFront");
				// Queues the action supplied as previousLog and returns at once.
				_ = Task.Run(() => BringToFrontTask());
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("BringToFront: Failed with {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void BringToFrontTask()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.BringToFront");
				bringToFrontAction.Invoke();
				return;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("BringToFront: Failed with {0}", ex));
				return;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Called to close all windows.
		/// </summary>
		public void ResetWindowAttributes()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.ResetWindowAttributes");
				// Queues the action supplied as generatorCollection; both log messages are built
				// with nameof, so they follow a rename of ResetWindowAttributes.
				_ = Task.Run(() => ResetWindowAttributesTask());
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("{0}: Failed with {1}", nameof(ResetWindowAttributes), ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void ResetWindowAttributesTask()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SSSCallbackHandler.ResetWindowAttributes");
				resetWindowAttributesAction.Invoke();
				return;
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, string.Format("{0}: Failed with {1}", nameof(ResetWindowAttributes), ex));
				return;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Tail of the progress chain; it is null until the first TotalStartupProgress call and is
		/// only read or replaced while progressLock is held.
		/// </summary>
		private Task progressTask;
	}
	#endregion

}
