/*
 * Shows a layer position, a name and a bank index, reported by the assigner, and sends new
 * positions with RequestSend. Each property raises its own change event before PropertyChanged,
 * and only on a real change. EventArgsReceived fires after every matching display message, even
 * when neither value changed.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.UIFramework.Assigner
{
	public class LayerPositionAssignerControlViewModel : AssignerControlViewModel
	{
		private string m_layerName;
		private int m_layerIndex;

		public LayerPositionAssignerControlViewModel()
		{
		}

		public string LayerMetadata
		{
			get => m_layerName;
			set
			{
				if (value == m_layerName)
				{
					return;
				}

				m_layerName = value;
				LayerNameChanged?.Invoke(this, EventArgs.Empty);
				OnPropertyChanged(nameof(LayerMetadata));
			}
		}

		public int BankIndex
		{
			get => m_layerIndex;
			set
			{
				if (value == m_layerIndex)
				{
					return;
				}

				m_layerIndex = value;
				LayerIndexChanged?.Invoke(this, EventArgs.Empty);
				OnPropertyChanged(nameof(BankIndex));
			}
		}

		public event EventHandler EventArgsReceived;
		public event EventHandler LayerNameChanged;
		public event EventHandler LayerIndexChanged;

		public void RequestSend(string layerName, int layerIndex)
		{
			// Does nothing when no assigner control is attached.
			EventAssignerControl?.Send(new LayerPositionValueEventArgs(layerName, layerIndex));
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			// The base handler runs first for every argument type. Only
			// LayerPositionValueEventArgs update the properties.
			base.HandleDisplay(valueEventArgs);

			if (valueEventArgs is LayerPositionValueEventArgs layerPositionEventArgs)
			{
				LayerMetadata = layerPositionEventArgs.LayerName;
				BankIndex = layerPositionEventArgs.LayerIndex;

				EventArgsReceived?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
