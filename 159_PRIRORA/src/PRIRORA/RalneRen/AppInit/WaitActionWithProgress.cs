/*
 * Runs a blocking wait on the calling thread while a timer on another thread reports a rising
 * start-up progress value to the start sequencer client. The base class owns the timer, the
 * counter and the lock; each subclass supplies only the wait, in BlockingWaitAction.
 * WaitWhilstSendingProgressToSssClient arms the timer, runs the wait, logs any exception and stops
 * the timer in a finally block. One subclass waits for assigner clients and then their functions,
 * the other for the project client's initial restore.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerNetworked;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.AppInit
{
	/// <summary>
	///   This class is used to send Progress notifications every 10 seconds while a potentially
	///   blocking function is waiting. If the function throws an exception it is caught and logged.
	///   It doesn't propagate the exceptions raised by WaitForAssignerClientsToConnect or
	///   WaitForClientsFunctionsToConnect, since apps are supposed to carry on in the absence of
	///   proper support from peers.
	/// </summary>
	public abstract class WaitActionWithProgress
	{
		/// <summary>
		/// Value sent on each tick: it starts at initialProgress and rises by one per tick until it
		/// equals inputBase. For example, with 5 and 7 the ticks send 5, 6, 7, 7 and so on.
		/// </summary>
		private int progress;
		private readonly int inputBase;
		private Timer timer;
		private readonly TimeSpan timeoutTime = TimeSpan.FromSeconds(10);
		private readonly object syncObject = new object();

		protected abstract void BlockingWaitAction();

		protected WaitActionWithProgress(int initialProgress, int maxProgress)
		{
			PriroraAssert.Assert(initialProgress < maxProgress);
			progress = initialProgress;
			inputBase = maxProgress;
		}

		protected static readonly SeverityTraceSource Trace = new SeverityTraceSource("WaitActionWithProgress", SourceLevels.Warning);

		public void WaitWhilstSendingProgressToSssClient()
		{
			try
			{
				Startimer();
				BlockingWaitAction();
			}
			catch (Exception e)
			{
				Trace.TraceEvent(TraceEventType.Error, 0, $"WaitWhilstSendingProgressToSssClient threw {e}");
			}
			finally
			{
				StopTimer();
			}
		}

		protected void Startimer()
		{
			lock (syncObject)
			{
				// The period is infinite, so the timer fires only once. SendProgress re-arms it
				// after each send, so a slow send never overlaps the next tick.
				timer = new Timer(SendProgress, null, timeoutTime, Timeout.InfiniteTimeSpan);
			}
		}

		protected void StopTimer()
		{
			lock (syncObject)
			{
				if (timer != null)
				{
					timer.Dispose();
					// Setting the field to null under the lock turns the callback's re-arm into a
					// no-op, so a tick already running cannot restart the timer after the wait
					// ends.
					timer = null;
				}
			}
		}

		private void SendProgress(object i)
		{
			var typeName = GetType().Name;
			try
			{
				ThreadManager.AddAndSetDebugName("SendProgressWhileWaiting." + typeName);
				Trace.TraceEvent(TraceEventType.Information, 0, $"SendProgressWhileWaiting.{typeName} sending progress {progress}");
				SystemStartSequencerClient.SendStartProgressIfStartedBySss(progress);
				if (progress < inputBase)
				{
					progress++;
				}
			}
			catch (Exception e)
			{
				Trace.TraceEvent(TraceEventType.Error, 0, $"SendProgressWhileWaiting.{typeName} Exception: {e}");
			}
			finally
			{
				lock (syncObject)
				{
					// Re-arming happens in finally so that ticks continue even when sending
					// throws.
					timer?.Change(timeoutTime, Timeout.InfiniteTimeSpan);
				}

				ThreadManager.ClearDebugName();
			}
		}
	}

	public class WaitForAssignerWithProgress : WaitActionWithProgress
	{
		private readonly int connectionWaitSeconds;
		private readonly int functionWaitSeconds;
		private readonly ConnectedAssigner assigner;
		private readonly List<ServerLocation> ignoreList;

		public WaitForAssignerWithProgress(ConnectedAssigner assigner, int initialProgress, int maxProgress,
			int connectionTimeout, int functionTimeout, List<ServerLocation> ignoreList = null) : base(initialProgress, maxProgress)
		{
			this.assigner = assigner;
			this.ignoreList = ignoreList ?? new List<ServerLocation>();
			connectionWaitSeconds = connectionTimeout;
			functionWaitSeconds = functionTimeout;
		}
		protected override void BlockingWaitAction()
		{
			// When the caller passes a list, the object itself is stored, not a copy, so SailSl3
			// is added to the caller's list on each call.
			ignoreList.Add(ServerLocation.SailSl3);
			if (!assigner.WaitForAssignerClientsToConnect(connectionWaitSeconds, ignoreList).Contains(ServerLocation.Failsafe))
			{
				assigner.WaitForClientsFunctionsToConnect(ServerLocation.Failsafe, functionWaitSeconds);
			}
		}
	}


	public class WaitForProjectClientLoadWithProgress : WaitActionWithProgress
	{
		private const double TimeoutMinutes = 2;
		private readonly IProjectClient showFileClient;

		public WaitForProjectClientLoadWithProgress(IProjectClient client, int initialProgress, int maxProgress) : base(initialProgress, maxProgress)
		{
			showFileClient = client;
		}

		protected override void BlockingWaitAction()
		{
			// A timeout is only logged. The method returns normally, so the timer still stops and
			// start-up carries on.
			if (!showFileClient.WaitForInitialClientRestore(TimeSpan.FromMinutes(TimeoutMinutes)))
			{
				Trace.TraceEvent(TraceEventType.Error, 0, "Timed out waiting for the showfile client to finish the initial restore.");
			}
		}
	}
}
