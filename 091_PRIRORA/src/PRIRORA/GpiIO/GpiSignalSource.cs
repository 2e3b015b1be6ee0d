/*
 * Models a GPI port whose input legs mirror the outputs reported by a remote device, and raises
 * events for routing when they change. GenerateOutput maps each reported GPO status onto the
 * matching leg through SetState. It then raises StatesChanged with the full state set and
 * GeneratedActivity with the reported legs. Pulse statuses also queue a timed callback on the
 * shared PulseGenerator, and OnPulseExpired later flips the leg back and raises both events again.
 * Each instance takes a uid and registers itself with GpiSignalSourceRegistry when constructed,
 * and deregisters in Dispose.
 */
using System;
using System.Linq;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.GpiIO
{
    public sealed class GpiSignalSource : FixedConfigurationIO, IGpiSource
	{
        public GpiSignalSource(int index, int numLegs)
			: base(index, numLegs)
		{
			PriroraAssert.Assert(numLegs >= 0);
			_uid = GpiSignalSourceRegistry.Instance.RequestNewUid();
			States = CreateInitialStates(numLegs);
            _pulseGenerator = Singleton<PulseGenerator>.Instance;
			GpiSignalSourceRegistry.Instance.Register(this);
		}

		static GpioCollection CreateInitialStates(int count)
		{
			// Legs are numbered from 1, so a count of two gives Gpio 1 and 2, both Unknown until
			// the first output arrives.
			return new GpioCollection(Enumerable.Range(1, count).Select(number => new Gpio(number, Gpio.State.Unknown)).ToList());
		}

		#region IRoutable Members

		public int Uid { get { return _uid; } }

		/// <summary>
		/// Updates the GPI states according to the remote device output detailed
		/// in the supplied <see cref="GpoCollection"/>.
		/// </summary>
		public bool GenerateOutput(GpoCollection output)
		{
		    PriroraAssert.Assert(output != null);
		    // The changed collection lists every non-null GPO with a known status, including legs
		    // whose state was already as reported.
		    ApplyOutput(output, out var changed);
		    // Both events fire only after all legs are updated, and StatesChanged, carrying the
		    // whole set, is raised first.
		    OnStatesChanged(new GpiStatesEventArgs(Uid, States));
		    OnGeneratedActivity(new GpiInputEventArgs(changed));
		    // Returns true in every case.
		    return true;
		}

	    void ApplyOutput(GpoCollection output, out GpiCollection changed)
	    {
	        PriroraAssert.Assert(output != null);
	        var changes = new System.Collections.Generic.List<Gpi>(output.GpoList.Count);
	        // Null entries are skipped, and GPO numbers are 1-based and used directly as GPI
	        // numbers.
	        foreach (var gpo in output.GpoList.WhereNotNull())
	        {
	            var number = gpo.Number;
	            Gpi.State state;
	            switch (gpo.Status)
	            {
	                case Gpo.State.PulseOn:
	                    SetState(number, Gpio.State.Set);
	                    // The pulse generator works with 0-based indices, hence number - 1. For
	                    // GPI 3 it queues index 2 with state true, and on expiry OnPulseExpired
	                    // turns GPI 3 back to NotSet and reports it Off.
	                    _pulseGenerator.ConfigurePulse(number - 1, true, OnPulseExpired);
	                    state = Gpi.State.On;
	                    break;
	                case Gpo.State.On:
	                    SetState(number, Gpio.State.Set);
	                    state = Gpi.State.On;
	                    break;
	                case Gpo.State.PulseOff:
	                    SetState(number, Gpio.State.NotSet);
	                    // A low pulse is the mirror case: the leg goes NotSet now and returns to
	                    // Set when the pulse expires.
	                    _pulseGenerator.ConfigurePulse(number - 1, false, OnPulseExpired);
	                    state = Gpi.State.Off;
	                    break;
	                case Gpo.State.Off:
	                    SetState(number, Gpio.State.NotSet);
	                    state = Gpi.State.Off;
	                    break;
	                default:
	                    // An unrecognised status trips the assertion, and that GPO is left out of
	                    // the changed list.
	                    PriroraAssert.Assert(false);
	                    continue;
	            }
	            changes.Add(new Gpi(number, state));
	        }
	        changed = new GpiCollection(changes);
	    }

		#endregion

		#region IGpiDevice Members

		/// <summary>
		/// The state of all GPI's of this port.
		/// </summary>
		public GpioCollection States
        {
	        get => _states;
	        private set => _states = value;
        }

	    public event EventHandler<GpiStatesEventArgs> StatesChanged
		{
			add
			{
				// The combined delegate is stored only if the field still holds the value it was
				// built from; otherwise the loop retries with the newer value, so concurrent
				// subscriptions are not lost.
				var __original_value = _statesChanged;
				EventHandler<GpiStatesEventArgs> _handler;
				do
				{
					_handler = __original_value;
					var _new_value = (EventHandler<GpiStatesEventArgs>)(__original_value + value);
					__original_value = Interlocked.CompareExchange(ref _statesChanged, _new_value, _handler);
				}
				while (__original_value != _handler);
			}
			remove
			{
				// Removal uses the same compare-and-retry loop.
				var __original_value = _statesChanged;
				EventHandler<GpiStatesEventArgs> _handler;
				do
				{
					_handler = __original_value;
					var _new_value = (EventHandler<GpiStatesEventArgs>)(__original_value - value);
					__original_value = Interlocked.CompareExchange(ref _statesChanged, _new_value, _handler);
				}
				while (__original_value != _handler);
			}
		}

		void OnStatesChanged(GpiStatesEventArgs e)
        {
            // The null-conditional reads the delegate field once, so an unsubscribe on another
            // thread between the check and the call cannot cause a null dereference.
            _statesChanged?.Invoke(this, e);
        }

		/// <summary>
		/// Changes the state of the specified item.
		/// </summary>
		/// <param name="number">The GPI number to change. Number + 1 for 0-based lists!</param>
		/// <param name="newState">The new state of the GPI</param>
		/// <returns><c>true</c> if the state changed, <c>false</c> if the logic state is already as desired.</returns>
		bool SetState(int number, Gpio.State newState)
		{
			// The lock serialises updates from GenerateOutput and from the pulse generator thread,
			// which calls OnPulseExpired.
			lock (_statesLock)
			{
				var index = number - 1;
				var current = States.GpioList;
				// Numbers beyond the leg count are ignored and reported as no change.
				if (index >= current.Count)
				{
					return false;
				}
				if (current[index].Status == newState)
					return false;
				// The current list is copied and one element replaced, then wrapped in a new
				// collection, so the previous collection object is not altered.
				var replaced = current.ToList();
				replaced[index] = new Gpio(number, newState);
				States = new GpioCollection(replaced);
				return true;
			}
		}

		#endregion

		#region IGpiSource Members

		/// <summary>
		/// Provides a <see cref="GpioCollection"/> with all activating Gpis.
		/// </summary>
		public event EventHandler<GpiInputEventArgs> GeneratedActivity
		{
			add
			{
				// Same compare-and-swap subscription pattern as StatesChanged.
				var __original_value = _generatedActivity;
				EventHandler<GpiInputEventArgs> _handler;
				do
				{
					_handler = __original_value;
					var _new_value = (EventHandler<GpiInputEventArgs>)(__original_value + value);
					__original_value = Interlocked.CompareExchange(ref _generatedActivity, _new_value, _handler);
				}
				while (__original_value != _handler);
			}
			remove
			{
				var __original_value = _generatedActivity;
				EventHandler<GpiInputEventArgs> _handler;
				do
				{
					_handler = __original_value;
					var _new_value = (EventHandler<GpiInputEventArgs>)(__original_value - value);
					__original_value = Interlocked.CompareExchange(ref _generatedActivity, _new_value, _handler);
				}
				while (__original_value != _handler);
			}
		}

		void OnGeneratedActivity(GpiInputEventArgs e)
        {
            _generatedActivity?.Invoke(this, e);
		}

		#endregion

		/// <summary>
		/// Invoked when a GPI pulse expired; returns the GPI to its resting state.
		/// </summary>
		void OnPulseExpired(PulseEventArgs e)
	    {
            PriroraAssert.Assert(e != null);
            // Converts the 0-based pulse index back to the 1-based GPI number.
            var number = e.Index + 1;
			// e.State true means the pulse drove the leg Set, so expiry returns it to NotSet and
			// reports Off; false does the reverse.
			var newState = e.State ? Gpio.State.NotSet : Gpio.State.Set;
			var target = e.State ? Gpi.State.Off : Gpi.State.On;
			// If the leg is already in its resting state, for example because a later Off arrived
			// before expiry, no events are raised.
			if (!SetState(number, newState)) return;
			OnStatesChanged(new GpiStatesEventArgs(Uid, States));
			OnGeneratedActivity(new GpiInputEventArgs(new GpiCollection(new Gpi(number, target))));
		}

		// IRoutable explicit implementation

		string IRoutable.RouteName { get { return $"{Index}"; } }

		RoutingAssignerArgs.RoutingPoint IRoutable.RoutingPoint { get { return RoutingAssignerArgs.RoutingPoint.GpiPort; } }

		protected override void Dispose(bool disposing)
		{
			try
			{
				// When called from a finalizer, only the base cleanup runs.
				if (!disposing)
				{
					return;
				}
				// Removing the registry entry and dropping GeneratedActivity subscribers happen
				// only on explicit disposal, and base.Dispose runs in the finally block even if
				// they throw.
				GpiSignalSourceRegistry.Instance.Deregister(Uid);
				_generatedActivity = null;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		readonly PulseGenerator _pulseGenerator;

		/// <summary>
		/// Guards the read-compare-replace of _states in SetState.
		/// </summary>
		readonly object _statesLock = new object();

        int _uid;

		EventHandler<GpiInputEventArgs> _generatedActivity;

		GpioCollection _states;

		EventHandler<GpiStatesEventArgs> _statesChanged;
	}
}
