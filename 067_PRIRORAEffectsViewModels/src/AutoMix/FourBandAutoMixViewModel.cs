using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
// ReSharper disable CheckNamespace

namespace PRIRORA.Effects.ViewModels.AutoMix
{
	/// <summary>
	/// This effect supports 4 mix 'busss' with independent send levels and true VCA mute logic.
	/// Also contains a Link parameter to enable overall link for a number of busses
	/// </summary>
	public class FourBandAutoMixViewModel : AutoMixViewModel
	{
		///<summary>
		///Class constructor
		///</summary>
		public FourBandAutoMixViewModel():base(EffectsRackType.FourWideAutomix)
		{
			
		}
	}
}
