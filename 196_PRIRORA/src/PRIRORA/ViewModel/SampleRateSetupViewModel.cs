/*
 * Exposes two LED switch assigner controls, added as children at construction, which Load binds to
 * the internal local network functions Rate48000EnumToSwitch and Rate96000EnumToSwitch.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
	public class SampleRateSetupViewModel : ContainerViewModel
	{
		private LedSwitchAssignerControlViewModel _rate48000Select;

		private LedSwitchAssignerControlViewModel _rate96000Select;

		public SampleRateSetupViewModel()
		{
			AddChildren(Rate48000Select = new LedSwitchAssignerControlViewModel(), Rate96000Select = new LedSwitchAssignerControlViewModel());
		}
		
		public LedSwitchAssignerControlViewModel Rate48000Select
		{
			get { return _rate48000Select; }
			private set { _rate48000Select = value; }
		}

		public LedSwitchAssignerControlViewModel Rate96000Select
		{
			get { return _rate96000Select; }
			private set { _rate96000Select = value; }
		}

		public override void Load()
		{
			base.Load();
			// Each function id uses regularity Internal, zero for both numeric arguments and the
			// Local location.
			Rate48000Select.BuildAutomaticControlAndAssign(new NetworkFunctionId("Rate48000EnumToSwitch", AssignerRegularity.Internal, 0, 0, AssignerFunctionLocation.Local));
			Rate96000Select.BuildAutomaticControlAndAssign(new NetworkFunctionId("Rate96000EnumToSwitch", AssignerRegularity.Internal, 0, 0, AssignerFunctionLocation.Local));
		}
	}
}
