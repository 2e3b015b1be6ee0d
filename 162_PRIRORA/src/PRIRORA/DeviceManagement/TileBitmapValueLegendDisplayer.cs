using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.DeviceManagement
{
	/// <summary>
	/// Fans one displayer's prepare and value requests out to every tile display it was built with,
	/// queuing them on the shared updater thread rather than drawing on the caller's thread.
	/// </summary>
	public class TileBitmapValueLegendDisplayer : IDisplayer, IDisposable
	{
		#region Member Variables

		/// <summary>
		/// Copied into a list at construction, so later changes to the caller's sequence have no
		/// effect.
		/// </summary>
		private readonly IReadOnlyList<IDisplaysLegendOrValue> _legendOrValueDisplayers;
		private PrepareEventArgs _lastPrepareArgs;
		private readonly ValueDisplayStringGenerator _valueDisplayStringGenerator;

		#endregion

		#region Constants

		/// <summary>
		/// Generator IDs below this count show the whole string when no recent-movement flag is
		/// given.
		/// </summary>
		private const int NormalDisplayResolutionMessageLength = 250;

		#endregion

		#region Constructors, Destructor and Cleanup

		public TileBitmapValueLegendDisplayer(IDisplaysLegendOrValue legendOrValueDisplayer, AssignerControl originatingAssignerControl) :
			this(new[] { legendOrValueDisplayer }, originatingAssignerControl)
		{ }

		public TileBitmapValueLegendDisplayer(IEnumerable<IDisplaysLegendOrValue> legendOrValueDisplayers, AssignerControl originatingAssignerControl)
		{
			_legendOrValueDisplayers = legendOrValueDisplayers.ToList();
			_valueDisplayStringGenerator = new ValueDisplayStringGenerator(originatingAssignerControl);
		}

		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				_valueDisplayStringGenerator.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Public Methods

		void IDisplayer.RequestPrepare(PrepareEventArgs prepareData)
		{
			// A clone is kept only when the data differs, so a caller mutating its own args
			// afterwards cannot change the stored copy.
			if (!prepareData.Equals(_lastPrepareArgs))
			{
				_lastPrepareArgs = (PrepareEventArgs) prepareData.Clone();
			}

			foreach (var legendOrValueDisplayer in _legendOrValueDisplayers)
			{
				// The original args, not the clone, are queued, so every displayer gets the
				// request even when nothing changed.
				Singleton<TileBitmapValueLegendUpdater>.Instance.QueueDisplayPrepareData(legendOrValueDisplayer, prepareData);
			}
		}

		void IDisplayer.RequestDisplayValue(ValueEventArgs valueArgs, bool? recentlyMoved, uint? generatorID)
		{
			// Read once into a local so every displayer in this call sees the same prepare data
			// even if a prepare arrives meanwhile.
			PrepareEventArgs lastPrepareArgs = _lastPrepareArgs;
			// Values are dropped until a prepare has arrived, since a value cannot be formatted
			// without one.
			if (lastPrepareArgs != null && valueArgs != null)
			{
				// A null generator ID with no movement flag compares false, so only part of the
				// string is shown.
				var shouldDisplayWholeString = recentlyMoved ?? (generatorID < NormalDisplayResolutionMessageLength);
				foreach (var legendOrValueDisplayer in _legendOrValueDisplayers)
				{
					Singleton<TileBitmapValueLegendUpdater>.Instance.QueueDisplayValue(legendOrValueDisplayer, _valueDisplayStringGenerator, valueArgs,
						lastPrepareArgs, shouldDisplayWholeString);
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Shared background worker that coalesces display updates: each displayer is queued at most
	/// once and only its latest pending prepare and value are shown.
	/// </summary>
	public class TileBitmapValueLegendUpdater : Singleton<TileBitmapValueLegendUpdater>
	{
		#region Constants

		private const ThreadPriority IdleThreadPriority = ThreadPriority.BelowNormal;

		#endregion

		#region Member Variables

		private readonly AutoResetEvent _displayReady = new AutoResetEvent(false);
		private readonly object _objectLock = new object();
		/// <summary>
		/// Invariant under the lock: a displayer is in this queue exactly when it has an entry in
		/// at least one of the pending dictionaries.
		/// </summary>
		private readonly Queue<IDisplaysLegendOrValue> _displayersWithData = new Queue<IDisplaysLegendOrValue>();

		private readonly Dictionary<IDisplaysLegendOrValue, PendingPrepareData> _preparePendingData =
			new Dictionary<IDisplaysLegendOrValue, PendingPrepareData>();

		private readonly Dictionary<IDisplaysLegendOrValue, PendingValueData> _valuePendingData =
			new Dictionary<IDisplaysLegendOrValue, PendingValueData>();

		#endregion

		#region Class

		private class PendingPrepareData
		{
			public PrepareEventArgs PrepareData { get; set; }
		}

		private class PendingValueData
		{
			public ValueDisplayStringGenerator ValueDisplayStringGenerator { get; set; }
			public ValueEventArgs ValueArgs { get; set; }
			public PrepareEventArgs LastPrepareArgs { get; set; }
			public bool RecentlyMoved { get; set; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Create new instance of <see cref="TileBitmapValueLegendUpdater"/> and start the display update thread.
		/// </summary>
		public TileBitmapValueLegendUpdater()
		{
			// Create and start thread that processes queue

			var updateDisplayThread = new Thread(ProcessDisplayQueue)
			{
				IsBackground = true,
				Name = "Tile Bitmap Value and Legend Display Update Thread",
				Priority = IdleThreadPriority
			};
			ThreadManager.Add(updateDisplayThread);
			updateDisplayThread.Start();
		}

		#endregion    

		#region Public Methods

		/// <summary>
		/// Queues the prepare data to be displayed.  If there is already a pending display update for this displayer it will
		/// be overwritten with this new data.
		/// </summary>
		public void QueueDisplayPrepareData(IDisplaysLegendOrValue display, PrepareEventArgs prepareData)
		{
			lock (_objectLock)
			{
				// if there is pending value data for this displayer, remove it to avoid double display.  But if there was pending value data the displayer
				//  must already be in the queue, so no need to add it again
				bool buttonInQueue = false;
				if (_valuePendingData.ContainsKey(display))
				{
					// A new prepare drops any pending value, since that value was formatted
					// against the older prepare data.
					_valuePendingData.Remove(display);
					buttonInQueue = true;
				}
				// if there wasn't pending value data, check pending prepare data.
				if (!buttonInQueue)
				{
					buttonInQueue = _preparePendingData.ContainsKey(display);
				}

				// Add prepare data to list of pending prepare data, overwriting what is already there.
				_preparePendingData[display] = new PendingPrepareData { PrepareData = prepareData };

				// add the displayer to the queue only if it wasn't already there
				if (!buttonInQueue)
				{
					_displayersWithData.Enqueue(display);
				}
			}  // end lock

			// Set outside the lock; extra sets are harmless because the worker drains the whole
			// queue on each wake.
			_displayReady.Set();  // tell thread to wake up, since there is data in the queue
		}  // end QueueDisplayPrepareData

		/// <summary>
		/// Queues the value to be displayed.  If there is already a pending value for this displayer it will
		/// be overwritten with this new data.
		/// </summary>
		public void QueueDisplayValue(IDisplaysLegendOrValue display, ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs valueArgs, 
										PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
		{
			lock (_objectLock)
			{
				// if there is already pending data for this displayer, it must already be in the queue, so no need to add it again
				bool displayInQueue = _preparePendingData.ContainsKey(display) || _valuePendingData.ContainsKey(display);

				// Add data to list of pending value data, overwriting what is already there.
				_valuePendingData[display] = new PendingValueData
					                               {
						                               ValueDisplayStringGenerator = valueDisplayStringGenerator, 
													   ValueArgs = valueArgs, 
					                                   LastPrepareArgs = lastPrepareArgs,
					                                   RecentlyMoved = recentlyMoved
					                               };

				// add the displayer to the queue only if it wasn't already there
				if (!displayInQueue)
				{
					// Enqueue only when neither dictionary held the displayer, keeping each
					// displayer in the queue once.
					_displayersWithData.Enqueue(display);
				}
			}  // end lock

			_displayReady.Set();  // tell thread to wake up, since there is data in the queue
		}  // end QueueDisplayValue

		#endregion

		#region Private Methods

		/// <summary>
		/// Thread function to process the displayer queue.  This thread is created when an instance of TileBitmapValueLegendUpdater is created.
		/// </summary>
		private void ProcessDisplayQueue()
		{
			// get rid of dummy argument
			ThreadManager.Add();

			// The shutdown flag is only checked after a wake, so the thread may stay blocked at
			// shutdown; as a background thread it does not keep the process alive.
			while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
			{
				_displayReady.WaitOne();   // sleep until there is something in the queue

				bool queueEmpty;
				// Drains until empty, because several Set calls while working collapse into a
				// single signal on the auto-reset event.
				do
				{
					IDisplaysLegendOrValue currentDisplayer = null;  // clear out for this iteration in case not found in queue
					PendingPrepareData prepareData = null;
					PendingValueData valueData = null;  

					// See if there is anybody in the queue.  If there is, get the displayer's data.
					lock (_objectLock)
					{
						queueEmpty = _displayersWithData.Count <= 0;
						if (!queueEmpty)
						{
							currentDisplayer = _displayersWithData.Dequeue();

							// if there is prepare data pending for the queued displayer, get the data and remove it
							if (_preparePendingData.ContainsKey(currentDisplayer))
							{
								prepareData = _preparePendingData[currentDisplayer];
								// Both entries are removed under the lock together with the
								// dequeue, so a later request re-enqueues the displayer.
								_preparePendingData.Remove(currentDisplayer);
							}

							// if there is value data pending, get the data and remove pending data
							if (_valuePendingData.ContainsKey(currentDisplayer))
							{
								valueData = _valuePendingData[currentDisplayer];
								_valuePendingData.Remove(currentDisplayer);
							}
						}
					} // unlock

					// update the displayer

					if (currentDisplayer != null)
					{
						// Give ourselves normal thread priority to quickly complete the display work, then return to BelowNormal
						Thread.CurrentThread.Priority = ThreadPriority.Normal;
						// Prepare goes before value so the value is drawn onto the newly prepared
						// display.
						if (prepareData != null)
						{
							currentDisplayer.DisplayPrepareData(prepareData.PrepareData);
						}
						if (valueData != null)
						{
							currentDisplayer.DisplayValue(valueData.ValueDisplayStringGenerator, valueData.ValueArgs, valueData.LastPrepareArgs, 
								valueData.RecentlyMoved);
						}

						// Skipped if a displayer call throws, which would leave the thread at
						// normal priority.
						Thread.CurrentThread.Priority = IdleThreadPriority;
					}

				} while (!queueEmpty); // while the display queue still has displayers to update
			}  // end while forever
		}  // end ProcessDisplayQueue

		#endregion
	}

}
