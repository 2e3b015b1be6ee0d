using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
// ReSharper disable CheckNamespace

namespace PRIRORA.Effects.ViewModels.AutoMix
{
	/// <summary>
	/// This effect supports up to 8 mix 'busss' with independent send levels and true VCA mute logic.
	/// It can also link a number of units to perform extra mixing functions such as cross-feeds.
	/// </summary>
	public class EightBandAutoMixViewModel : AutoMixViewModel
	{
		///<summary>
		///Class constructor
		///</summary>
		public EightBandAutoMixViewModel() : base(EffectsRackType.EightWideAutomix)
		{
			
		}
	}
}
