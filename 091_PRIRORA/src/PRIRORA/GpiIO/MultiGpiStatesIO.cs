using System;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.GpiIO
{
	/// <summary>
	/// Base class for implementing IRoutable GPI sources and GPO destinations with several inputs (GPO legs) / outputs (GPI legs).
	/// </summary>
	public abstract class MultiGpiStatesIO<TStatesChangedEventArgs> : IHasLegs, IDisposable where TStatesChangedEventArgs : EventArgs
	{
	    public abstract int Index { get; }

	    protected MultiGpiStatesIO(int stateCount)
        {
            _totalLines = stateCount;
            // Lines start Deactivated and numbered from 1; array index 0 holds GPI number 1.
            _gpiStates = Enumerable.Range(1, stateCount).Select(number => new Gpio(number, Gpio.State.NotSet)).ToArray();
        }

		/// <summary>
		/// States of the used GPI pins. Index 0 equals Gpi Number 1!
		/// </summary>
		public bool[] BoolStates => _gpiStates.Select(gpio => gpio.Status == Gpio.State.Set).ToArray();

	    /// <summary>
        /// States of the used GPI pins. Index 0 equals Gpi Number 1!
        /// </summary>
        public GpioCollection States => new GpioCollection(_gpiStates.ToList());

	    /// <summary>
		/// Sets the state of the specified pin.
		/// </summary>
		/// <param name="number">1-based index of GPI pin</param>
		/// <param name="newState">New state</param>
		/// <returns><c>true</c> if the state was changed, <c>false</c> otherwise.</returns>
		protected bool SetState(int number, Gpio.State newState)
		{
			var index = number - 1;
			// Numbers below 1 throw, while numbers above the line count are silently ignored and
			// return false.
			if (index < 0)
				throw new ArgumentOutOfRangeException(nameof(number));
			if (index >= _gpiStates.Length)
				return false;
			if (_gpiStates[index].Status == newState)
				return false;
			// The array slot is replaced in place, so States and BoolStates take a fresh snapshot
			// each time they are read.
			_gpiStates[index] = new Gpio(number, newState);
			return true;
		}

		/// <summary>
		/// Overwrites all states of this class.
		/// </summary>
		/// <param name="states">Collection of states. Must have a length equal to <see cref="_totalLines"/>!</param>
		/// <exception cref="ArgumentException">Thrown when the supplied argument is of invalid length.</exception>
		protected void OverwriteAllStates(System.Collections.Generic.IEnumerable<Gpio> states)
		{
			var valueArray = states.ToArray();
			// The count must match exactly, for example 8 states for 8 lines; the order of the
			// input decides the slot, whatever the Number values say.
			if (valueArray.Length != _totalLines) throw new ArgumentException("Supplied states are invalid", nameof(states));
			var counter = 0;
			foreach (var gpio in valueArray)
			{
				_gpiStates[counter] = new Gpio(gpio.Number, gpio.Status);
				++counter;
			}
		}

	    /// <summary>
        /// Is raised when one or more GPI pins changed their state
        /// </summary>
        public event EventHandler<TStatesChangedEventArgs> StatesChanged
		{
			add
			{
				// Compare-and-swap loop; retries if another thread changed the handler list
				// meanwhile, so no subscription is dropped.
				var __original_value = _statesChanged;
				EventHandler<TStatesChangedEventArgs> _handler;
				do
				{
					_handler = __original_value;
					var _new_value = (EventHandler<TStatesChangedEventArgs>)(__original_value + value);
					__original_value = Interlocked.CompareExchange(ref _statesChanged, _new_value, _handler);
				}
				while (__original_value != _handler);
			}
			remove
			{
				var __original_value = _statesChanged;
				EventHandler<TStatesChangedEventArgs> _handler;
				do
				{
					_handler = __original_value;
					var _new_value = (EventHandler<TStatesChangedEventArgs>)(__original_value - value);
					__original_value = Interlocked.CompareExchange(ref _statesChanged, _new_value, _handler);
				}
				while (__original_value != _handler);
			}
		}

	    protected void OnStatesChanged(TStatesChangedEventArgs e) => _statesChanged?.Invoke(this, e);

	    #region IHasLegs members

	    /// <summary>
	    /// Leg count is fixed at construction, so NumLegsChanged never fires and ignores
	    /// subscribers.
	    /// </summary>
	    int IHasLegs.NumLegs() => _totalLines;

	    ILabelsFormat IHasLegs.FormatLabeller => null;

	    event EventHandler<LegsConfigChangeEventArgs> IHasLegs.NumLegsChanged
		{
			add { }
			remove { }
		}

		#endregion

		public override string ToString()
		{
			var builder = new StringBuilder();
			// Produces one bracket per line, e.g. "[1:1][2:0]" for line 1 active and line 2
			// inactive.
			foreach (var x in BoolStates.Select((state, index) => $"[{index + 1}:{(state ? "1" : "0")}]"))
				builder.Append(x);
			return builder.ToString();
		}

		#region IDisposable members

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool canDisposeOfManagedResources)
		{
			// Only managed cleanup clears the handlers; the finalizer path has nothing to release.
			if (canDisposeOfManagedResources)
				_statesChanged = null;
		}

		#endregion

        readonly int _totalLines;

        readonly Gpio[] _gpiStates;

        EventHandler<TStatesChangedEventArgs> _statesChanged;
	}
}
