/*
 * Turns an ownership state into the action text for a label. The constructor subscribes to the
 * given enum assigner control's ValueChanged and sets the text once from its current value, and
 * each later change recomputes Value.
 */
using System;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
	public sealed class OwnershipActionLabelViewModel : ViewModel
	{
		public OwnershipActionLabelViewModel(EnumAssignerControlViewModel<OwnershipState> ownershipStateViewModel)
		{
			ownershipStateViewModel.ValueChanged += OWNVIEWMODEL_ValueChanged;
			SetTextFromOwnershipState(ownershipStateViewModel.Value);
		}

		/// <summary>
		/// NotOwned gives an empty string, and any value outside the four cases throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static string SelectTextFromOwnershipState(OwnershipState ownershipState)
		{
			switch (ownershipState)
			{
				case OwnershipState.NotOwned:
					return string.Empty;
				case OwnershipState.Mine:
					return "Own";
				case OwnershipState.OwnedByOther:
					return "Take";
				case OwnershipState.Releasing:
					return "Release";
				default:
					throw new ArgumentOutOfRangeException("ownershipState");
			}
		}

		private string _value;
		public string Value
		{
			get { return _value; }
			private set
			{
				// Raises PropertyChanged only when the text really changes.
				if (_value == value) return;
				_value = value;
				OnPropertyChanged("Value");
			}
		}

		private void SetTextFromOwnershipState(OwnershipState ownershipState)
		{
			Value = SelectTextFromOwnershipState(ownershipState);
		}

		private void OWNVIEWMODEL_ValueChanged(object sender, EventArgs e)
		{
			// Reads the new state from the sender, so the event must be raised by the assigner
			// control itself.
			SetTextFromOwnershipState(((EnumAssignerControlViewModel<OwnershipState>)sender).Value);
		}
	}
}
