using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GpiIO
{
	public class PulseEventArgs : EventArgs
	{
		readonly int _index;
		readonly bool _state;

		public PulseEventArgs(int index, bool state)
		{
			_index = index;
			_state = state;
		}

		public int Index => _index;

	    /// <summary>
        /// <c>true</c> if the GPI was changes to be active, <c>false</c> otherwise
        /// </summary>
	    public bool State => _state;
	}

	public sealed class PulseGenerator : Singleton<PulseGenerator>
	{
		static readonly SeverityTraceSource Trace = new SeverityTraceSource("PRIRORA.GpiIO.PulseGenerator");
		/// <summary>
		/// Pulse length in milliseconds of Environment.TickCount.
		/// </summary>
		const int DefaultPulseDuration = 500;

		/// <summary>
		/// Constructor. Do not call this directly. Use the <see cref="Singleton{T}.Instance"/> member!
		/// </summary>
		public PulseGenerator()
		{
            _queue = new Queue<Pulse>();
			_queueLock = new object();
			// A single background thread per process services every pulse; it is background so it
			// never keeps the application alive.
			StartThread();
		}

		bool RunThread { get; set; }

		void StartThread()
		{
			RunThread = true;
			var thread = new Thread(ThreadCallback) { Name = "GPI Signal Pulse", IsBackground = true, Priority = ThreadPriority.BelowNormal };
			thread.Start();
			ThreadManager.Add(thread);
		}

		/// <summary>
		/// Configures a pulse on a GPI line. The callback is invoked when the pulse expires.
		/// </summary>
		public void ConfigurePulse(int index, bool pulseState, Action<PulseEventArgs> callback)
		{
            var pulse = new Pulse { Index = index, Callback = callback };
			pulse.Start(pulseState);
			lock (_queueLock)
			{
				_queue.Enqueue(pulse);
				// Set inside the lock so the worker's Reset, also under the lock, cannot discard a
				// signal for an already-queued pulse.
				_pulseQueued.Set();
			}
		}

		void ThreadCallback()
		{
			ThreadManager.Add((string)null);
			while (RunThread && !LifetimeManagement.ApplicationHasBegunShuttingDown)
			{
				try
				{
					_pulseQueued.WaitOne();
					if (!RunThread) continue;
					Queue<Pulse> pending;
					lock (_queueLock)
					{
						// Pending pulses are copied out so the lock is not held while sleeping or
						// running callbacks.
						pending = new Queue<Pulse>(_queue);
						_queue.Clear();
						_pulseQueued.Reset();
					}
					do
					{
						// Pulses share one fixed duration and are queued in start order, so
						// checking only the head completes them in order; 100 ms polling gives up
						// to about 600 ms per pulse.
						if (pending.Peek().HasElapsed)
						{
							var pulse = pending.Dequeue();
							// Callbacks run on the pulse thread; an exception abandons the
							// remaining pending pulses of this batch.
							pulse.Callback(new PulseEventArgs(pulse.Index, pulse.State));
						}
						else
						{
							Thread.Sleep(100);
						}
					} while (pending.Count > 0);
				}
				catch (Exception exception)
				{
					Trace.TraceEvent(TraceEventType.Error, 0, "PRIRORA.GpiIO.PulseGenerator.ThreadCallback exception {0}", exception);
				}
			}
		}

		// structure holds the values for a particular pulse
		struct Pulse
		{
			/// <summary>
			/// Index of GPI, used by the <see cref="Callback"/> delegate 
			/// </summary>
			public int Index { get; set; }

			/// <summary>
			/// Callback to invoke when the pulse expires
			/// </summary>
			public Action<PulseEventArgs> Callback { get; set; }

			/// <summary>
			/// State of the pulse, that means <c>true</c> for pulse high and <c>false</c> for pulse low active.
			/// </summary>
			public bool State { get; private set; }

			/// <summary>
			/// Time when current pulse state is expected to expire
			/// </summary>
			int Time { get; set; }

			/// <summary>
			/// Gets a value indicating whether pulse duration has elapsed.
			/// </summary>
			public bool HasElapsed
			{
				// TickCount wraps after about 24.9 days; the signed difference stays correct
				// across the wrap.
				get { return unchecked(Environment.TickCount - Time) >= 0; }
			}

			public void Start(bool state)
			{
				// Expiry is fixed at start time, e.g. TickCount 10000 yields a deadline of 10500.
				Time = unchecked(Environment.TickCount + DefaultPulseDuration);
				State = state;
			}
		}

		readonly Queue<Pulse> _queue;
		readonly AutoResetEvent _pulseQueued = new AutoResetEvent(false);
		readonly object _queueLock;
	}
}
