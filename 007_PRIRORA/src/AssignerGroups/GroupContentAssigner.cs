/*
 * Queues requests to assign a network function to a network control, and carries them out on one
 * background thread. FormatPciture stores the newest request for each control in a dictionary
 * under a lock, then signals an AutoResetEvent. The worker thread wakes, takes the whole
 * dictionary and leaves null in its place under the same lock, and then calls the shared assigner
 * for each entry outside the lock. Several requests for one control made before the worker takes
 * the batch collapse into the last one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
	internal sealed class GroupContentAssigner : IDisposable
	{
		/// <summary>
		/// Null while nothing is pending. The worker takes the whole dictionary at once, and the
		/// next request creates a new one.
		/// </summary>
		Dictionary<NetworkControlId,PendingAssignment> _data;
		readonly AutoResetEvent _guard = new AutoResetEvent(false);
		readonly object _syncLock = new object ();

		public GroupContentAssigner ()
		{
			var thread = new Thread (CopyActivity);
			thread.IsBackground = true;
			thread.Name = "Grouping Make Assignment";
			thread.Priority = ThreadPriority.Normal;
			ThreadManager.Add (thread);
			thread.Start ();
		}

		private static readonly SeverityTraceSource _tracer = new SeverityTraceSource ("GroupContentAssigner");

		public void FormatPciture (NetworkControlId targetControlId, NetworkFunctionId pluginId)
		{
			var pendingAssignment = new PendingAssignment (targetControlId, pluginId);

			lock (_syncLock)
			{
				// A newer request for the same control replaces the queued one rather than adding
				// a second entry.
				if (_data != null && _data.ContainsKey (targetControlId))
				{
					_data[targetControlId] = pendingAssignment;
				}
				else
				{
					if (_data == null)
						_data = new Dictionary<NetworkControlId, PendingAssignment> ();

					_data.Add (targetControlId, pendingAssignment);
				}
			}

			// The event is set after the lock is released. Several Set calls before the worker
			// wakes count as one wake, but no request is lost, because the worker takes every
			// pending entry together.
			_guard.Set();
		}

		private void CopyActivity ()
		{
			ThreadManager.Add ((string)null);

			while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
			{
				// The shutdown flag is checked only after a wake, so the loop ends at the next
				// signal after shutdown begins.
				_guard.WaitOne ();

				Dictionary<NetworkControlId,PendingAssignment> pending;

				lock (_syncLock)
				{
					pending = _data;
					// Swapping the dictionary out lets callers keep queuing while the slow
					// assignment calls below run without the lock.
					_data = null;
				}

				if (pending != null)
				{
					foreach (var pair in pending)
					{
						try
						{
							var controlId = pair.Value.ControlId;
							var pluginId = pair.Value.FunctionId;

							PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById (controlId, controlId.Location, pluginId, pluginId.Location);
						}
						catch (Exception ex)
						{
							_tracer.TraceEvent (TraceEventType.Error, 0, "Assignment failed with {0}", ex);

							// Rethrowing here leaves the loop and ends the worker thread. Without
							// the rethrow, one failed entry is logged and the rest of the batch
							// still runs.
							if (ProcessUtil.UnhandledExceptionsTerminateProcess)
								throw;
						}
					}
				}
			}
		}

		#region IDisposable Implementation

		public void Dispose ()
		{
			_guard?.Dispose ();
		}

		#endregion

		private class PendingAssignment
		{
			readonly NetworkControlId _pictureId;
			readonly NetworkFunctionId _pluginId;

			public PendingAssignment (NetworkControlId pictureId, NetworkFunctionId pluginId)
			{
				_pictureId = pictureId;
				_pluginId = pluginId;
			}

			public NetworkControlId ControlId => _pictureId;

			public NetworkFunctionId FunctionId => _pluginId;
		}
	}
}
