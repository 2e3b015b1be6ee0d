/*
 * Control that turns display values, prepare information and disconnection into .NET events for
 * subscribers. Display and Prepare raise DisplayChanged and PrepareChanged with the given
 * arguments. ProcessDisconnection raises ProcessDisconnectChanged when the base class detaches a
 * function or BuildForm is called. Each event keeps its delegate in a private field that its add
 * and remove accessors update without a lock.
 */
using System;
using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class EventAssignerControl : AssignerControl
	{
		public EventAssignerControl(ControlId controlId) : base(controlId) {}

		/// <summary>A control with ControlId's own defaults for all but the name.</summary>
		public EventAssignerControl(string name) : this(new ControlId(name)) {}

		public EventAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
			: this(new ControlId(name, regularity, regular, index))
		{
		}

		/// <summary>Index 0 (109 KvmCardManager's card proxy information listener).</summary>
		public EventAssignerControl(string name, AssignerRegularity regularity, int regular)
			: this(name, regularity, regular, 0)
		{
		}

		/// <summary>
		/// Lock-free subscription: combine the handler into a snapshot and publish it with
		/// CompareExchange only if the field still holds that snapshot. If another thread changed
		/// the field in between, the returned value differs and the loop retries with it. Remove
		/// follows the same steps with Delegate.Remove.
		/// </summary>
		public event EventHandler<ValueEventArgs> DisplayChanged
		{
			add
			{
				EventHandler<ValueEventArgs> originalHandler = _DisplayChanged;
				EventHandler<ValueEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<ValueEventArgs> newHandler = (EventHandler<ValueEventArgs>)Delegate.Combine(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref _DisplayChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
			remove
			{
				EventHandler<ValueEventArgs> originalHandler = _DisplayChanged;
				EventHandler<ValueEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<ValueEventArgs> newHandler = (EventHandler<ValueEventArgs>)Delegate.Remove(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref _DisplayChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
		}

		/// <summary>
		/// The null-conditional invoke reads the field once, so a concurrent unsubscribe cannot
		/// make the call use a null delegate; with no subscribers nothing happens.
		/// </summary>
		public override void Display(ValueEventArgs e)
		{
			_DisplayChanged?.Invoke(this, e);
		}

		public event EventHandler<PrepareEventArgs> PrepareChanged
		{
			add
			{
				EventHandler<PrepareEventArgs> originalHandler = _PrepareChanged;
				EventHandler<PrepareEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<PrepareEventArgs> newHandler = (EventHandler<PrepareEventArgs>)Delegate.Combine(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref _PrepareChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
			remove
			{
				EventHandler<PrepareEventArgs> originalHandler = _PrepareChanged;
				EventHandler<PrepareEventArgs> wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler<PrepareEventArgs> newHandler = (EventHandler<PrepareEventArgs>)Delegate.Remove(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref _PrepareChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
		}

		public override void Prepare(PrepareEventArgs e)
		{
			_PrepareChanged?.Invoke(this, e);
		}

		public event EventHandler ProcessDisconnectChanged
		{
			add
			{
				EventHandler originalHandler = m_ProcessDisconnectChanged;
				EventHandler wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler newHandler = (EventHandler)Delegate.Combine(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref m_ProcessDisconnectChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
			remove
			{
				EventHandler originalHandler = m_ProcessDisconnectChanged;
				EventHandler wishedHandler;
				do
				{
					wishedHandler = originalHandler;
					EventHandler newHandler = (EventHandler)Delegate.Remove(wishedHandler, value);
					originalHandler = Interlocked.CompareExchange(ref m_ProcessDisconnectChanged, newHandler, wishedHandler);
				} while (originalHandler != wishedHandler);
			}
		}


		/// <summary>
		/// Subscribers receive EventArgs.Empty; nothing about the detached function is passed to
		/// them.
		/// </summary>
		protected override void ProcessDisconnection()
		{
			m_ProcessDisconnectChanged?.Invoke(this, EventArgs.Empty);
		}

		private EventHandler<ValueEventArgs> _DisplayChanged;

		private EventHandler<PrepareEventArgs> _PrepareChanged;

		private EventHandler m_ProcessDisconnectChanged;
	}
}
