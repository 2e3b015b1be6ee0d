/*
 * Displays subnet clash information from the assigner. Both properties are copied from each
 * SubnetValidationValueEventArgs and notified together, even when unchanged. Other argument types
 * are ignored.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
	public class SubnetValidationInfoViewModel : AssignerControlViewModel
	{
		public SubnetValidationInfoViewModel()
		{
		}

		public string SubnetClashErrorStr { get; private set; }

		public bool SubnetIsClashing { get; private set; }

		protected SubnetValidationValueEventArgs LastReceivedArgs { get; set; }

		protected override void HandleDisplay(ValueEventArgs e)
		{
			if (e is SubnetValidationValueEventArgs args)
			{
				LastReceivedArgs = args;

				SubnetIsClashing = args.SubnetIsClashing;
				SubnetClashErrorStr = args.SubnetClashErrorStr;

				OnPropertyChanged(nameof(SubnetClashErrorStr));
				OnPropertyChanged(nameof(SubnetIsClashing));
			}
		}
	}
}
