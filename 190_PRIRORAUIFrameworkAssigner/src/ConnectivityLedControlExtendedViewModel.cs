/*
 * Holds the display state of one LED. UpdateLedSettings turns a requested colour and status into
 * three properties. Each property raises a change notification only when its value actually
 * differs. BoolLedState also fires BoolStateChanged, so listeners that only care about on/off hear
 * nothing until that flag flips.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;

namespace PRIRORA.UIFramework.Assigner
{
	public class ConnectivityLedControlExtendedViewModel : ViewModel
	{
		private LedStatus m_status;
		private bool m_ledState;
		private LedColourType m_ledColourType;
		private LedColourType m_mainColour;
		private readonly string m_assignerUniqueIdentifier;

		public ConnectivityLedControlExtendedViewModel()
		{
		}

		public ConnectivityLedControlExtendedViewModel(string uniqueId) => m_assignerUniqueIdentifier = uniqueId;

		public string AssignerUniqueIdentifier => m_assignerUniqueIdentifier;

		public event EventHandler BoolStateChanged;

		public LedColourType MainColour
		{
			get => m_mainColour;
			private set
			{
				if (value == m_mainColour)
				{
					return;
				}

				m_mainColour = value;
				OnPropertyChanged(nameof(MainColour));
			}
		}

		public bool BoolLedState
		{
			get => m_ledState;
			private set
			{
				if (value == m_ledState)
				{
					return;
				}

				m_ledState = value;
				OnPropertyChanged(nameof(BoolLedState));
				BoolStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public LedStatus Status
		{
			get => m_status;
			private set
			{
				if (value == m_status)
				{
					return;
				}

				m_status = value;
				OnPropertyChanged(nameof(Status));
			}
		}

		public void UpdateLedSettings(LedColourType ledColour, LedStatus ledStatus)
		{
			// The colour shown is not the requested one as given; LedColour.GetDisplayColour
			// resolves it from the request together with the stored colour type.
			LedColourType colour = LedColour.GetDisplayColour(ledColour, m_ledColourType);

			// Any status other than Off counts as lit. The flag is set first, so BoolStateChanged
			// handlers run before MainColour and Status change.
			BoolLedState = ledStatus != LedStatus.Off;
			MainColour = colour;
			Status = ledStatus;
		}
	}
}
