/*
 * Mirrors an integer set held by the assigner. Requests go out through RequestSetValue. The
 * displayed Value is replaced only when a matching IntHashSetValueEventArgs comes back through
 * HandleDisplay.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
	public class IntHashSetAssignerControlViewModel : AssignerControlViewModel
	{
		public IntHashSetAssignerControlViewModel()
		{
		}
		private HashSet<int> m_value = new HashSet<int>();

		public HashSet<int> Value
		{
			get => m_value;
			// There is no equality check, so every assignment, even of the same set instance,
			// raises both PropertyChanged and ValueChanged.
			set
			{
				m_value = value;
				OnPropertyChanged(nameof(Value));
				OnValueChanged();
			}
		}

		public void RequestSetValue(HashSet<int> set)
		{
			if (EventAssignerControl == null)
			{
				return;
			}

			EventAssignerControl.Send(new IntHashSetValueEventArgs(set));
		}

		protected override void HandleDisplay(ValueEventArgs e)
		{
			if (e is not IntHashSetValueEventArgs args)
			{
				return;
			}

			Value = args.IntHashSetValue;
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
		}

		public event EventHandler ValueChanged;

		protected void OnValueChanged() => ValueChanged?.Invoke(this, new EventArgs());
	}
}
