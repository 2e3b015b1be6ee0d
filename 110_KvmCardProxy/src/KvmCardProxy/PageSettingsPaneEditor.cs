using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace KvmCardProxy
{
	/// <summary>
	/// An Assigner function that passes user input on to the KVM card proxy manager.
	/// </summary>
	class PageSettingsPaneEditor : AssignerFunction
	{
		
		/// <summary>
		/// Initializes a new instance of <see cref="PageSettingsPaneEditor"/>.
		/// </summary>
		public PageSettingsPaneEditor()
			: base("Kvm Card Information", AssignerRegularity.Max, AssignerRegularityHelper.Min(AssignerRegularity.Max), 
				0, DisplayAs.None, null, InputValidity.Event, OutputValidity.Event,
				DisplayUnits.Number, LedColourType.DoubleLEDs, true)
		{
		}

		/// <summary>
		/// Called when a user attempts to change the value of this Assigner function.
		/// </summary>
		/// <param name="e"></param>
		protected override void Input(ValueEventArgs e)
		{
            // Every input event is handed to the proxy manager singleton, whatever its value; this
            // function keeps no state of its own.
            Singleton<PRIRORA.KvmCardProxy.KvmCardProxyManager>.Instance.OpenEmulator(e);
		}
	}



}
