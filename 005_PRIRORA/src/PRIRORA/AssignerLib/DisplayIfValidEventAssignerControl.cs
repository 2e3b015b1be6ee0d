/*
 * Event control that forwards display values through DisplayIfValidChanged only while the most
 * recent prepare reported valid output. It signals invalid output by raising the event with null
 * arguments. Validity starts false, so display values are withheld until a prepare marks the
 * output valid.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Threading;

namespace PRIRORA.AssignerLib
{
	public class DisplayIfValidEventAssignerControl : EventAssignerControl
	{
		public DisplayIfValidEventAssignerControl(ControlId controlId)
			: base(controlId)
		{
		}

		public DisplayIfValidEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
			: this(new ControlId(name, regularity, regular, index))
		{
		}

		/// <summary>
		/// Subscriptions are updated without a lock, using the same compare-exchange loop as the
		/// base class's events.
		/// </summary>
		public event EventHandler<ValueEventArgs> DisplayIfValidChanged
		{
			add
			{
				EventHandler<ValueEventArgs> originalHandler = _DisplayIfValidChanged;
				EventHandler<ValueEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<ValueEventArgs> newHandler = (EventHandler<ValueEventArgs>)Delegate.Combine(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref _DisplayIfValidChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
			remove
			{
				EventHandler<ValueEventArgs> originalHandler = _DisplayIfValidChanged;
				EventHandler<ValueEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<ValueEventArgs> newHandler = (EventHandler<ValueEventArgs>)Delegate.Remove(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref _DisplayIfValidChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
		}


		/// <summary>
		/// Base subscribers get the prepare first; then an Invalid prepare, for example, raises
		/// this event once with null so handlers can clear their value.
		/// </summary>
		public override void Prepare(PrepareEventArgs e)
		{
			base.Prepare(e);
			outputValid = e.OutputValid == OutputValidity.Valid;
			if (!this.outputValid)
				_DisplayIfValidChanged?.Invoke(this, null);
		}

		public override void Display(ValueEventArgs e)
		{
			base.Display(e);
			if (this.outputValid)
				_DisplayIfValidChanged?.Invoke(this, e);
		}

		private bool outputValid;

		private EventHandler<ValueEventArgs> _DisplayIfValidChanged;
	}
}
