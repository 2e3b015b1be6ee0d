/*
 * Tracks the bay configuration carried by display updates. After the base handling runs, a value
 * that arrives as MbBayConfigValueEventArgs is stored in BayConfig and passed on to DisplayChanged
 * subscribers.
 */
using System;
using PRIRORA.NetworkTypes.MeterBridgeConfig;

namespace PRIRORA.UIFramework.Assigner
{
	public class MeterBridgeBayConfigAssignerControlViewModel : AssignerControlViewModel
	{
		private BayConfig _bayConfig;
		public event EventHandler<MbBayConfigValueEventArgs> DisplayChanged;

		public BayConfig BayConfig
		{
			get { return _bayConfig; }
			private set
			{
				_bayConfig = value;
				OnPropertyChanged("BayConfig");
			}
		}

		protected override void HandleDisplay(NetworkTypes.ValueEventArgs valueEventArgs)
		{
			base.HandleDisplay(valueEventArgs);

			var mbBayConfigValueEventArgs = valueEventArgs as MbBayConfigValueEventArgs;
			// Any other argument type gets only the base handling and leaves BayConfig unchanged.
			if (mbBayConfigValueEventArgs != null)
			{
				BayConfig = mbBayConfigValueEventArgs.BayConfig;
				OnDisplayChanged(this, mbBayConfigValueEventArgs);
			}
		}

		public void OnDisplayChanged(object sender, MbBayConfigValueEventArgs args)
		{
			if (DisplayChanged != null)
			{
				DisplayChanged(sender, args);
			}
		}


	}
}
