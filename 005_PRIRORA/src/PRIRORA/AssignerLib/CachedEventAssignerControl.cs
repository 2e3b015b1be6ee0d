/*
 * Event control that remembers the last display and prepare arguments after raising them, so a
 * handler registered later gets the latest values at once.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.AssignerLib
{
	public class CachedEventAssignerControl : EventAssignerControl
	{
		public CachedEventAssignerControl(ControlId controlId)
			: base(controlId)
		{
		}

		public CachedEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
			: base(name, regularity, regular, index)
		{
		}

		public ValueEventArgs LastDisplayEventArgs { get; private set; }

		public PrepareEventArgs LastPrepareEventArgs { get; private set; }

		/// <summary>
		/// Replaying goes through Prepare, so every current subscriber, not only the new callback,
		/// receives the cached arguments again; display registration behaves the same way.
		/// </summary>
		public void RegisterForPrepareEvent(EventHandler<PrepareEventArgs> callback)
		{
			PrepareChanged += callback;
			if (LastPrepareEventArgs != null)
				Prepare(LastPrepareEventArgs);
		}

		public void RegisterForDisplayEvent(EventHandler<ValueEventArgs> callback)
		{
			DisplayChanged += callback;
			if (LastDisplayEventArgs != null)
				Display(LastDisplayEventArgs);
		}

		public override void Display(ValueEventArgs e)
		{
			base.Display(e);
			LastDisplayEventArgs = e;
		}

		public override void Prepare(PrepareEventArgs e)
		{
			base.Prepare(e);
			LastPrepareEventArgs = e;
		}
	}
}
