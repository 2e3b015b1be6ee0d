/*
 * Tracks whether a bank copy container is set, as reported back by the assigner through LED
 * messages. RequestSetBankContainer asks the assigner to set a container.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.UIFramework.Assigner
{
	public class LedBankCopyContainerAssignerControlViewModel : AssignerControlViewModel
	{
		private bool m_isBankContainerSet;

		public LedBankCopyContainerAssignerControlViewModel()
		{
		}

		public bool IsBankContainerSet
		{
			get => m_isBankContainerSet;
			private set
			{
				m_isBankContainerSet = value;
				OnPropertyChanged(nameof(IsBankContainerSet));
			}
		}

		protected override void HandleDisplay(ValueEventArgs args)
		{
			if (args is LedValueEventArgs ledValueEventArgs)
			{
				// Only LedStatus.On counts as set. The setter has no equality check, so each LED
				// message raises PropertyChanged and then BankContainerSet, with the LED args as
				// the event data.
				IsBankContainerSet = ledValueEventArgs.LedStatus == LedStatus.On;

				OnBankContainerSet(ledValueEventArgs);
			}
		}

		public void RequestSetBankContainer(BankCopyContainer container)
		{
			if (EventAssignerControl == null)
			{
				return;
			}

			EventAssignerControl.Send(new BankCopyContainerValueEventArgs(container));
		}

		public event EventHandler BankContainerSet;

		protected virtual void OnBankContainerSet(LedValueEventArgs args)
		{
			BankContainerSet?.Invoke(this, args);
		}
	}
}
