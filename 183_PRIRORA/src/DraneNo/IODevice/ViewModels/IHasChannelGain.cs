/*
 * Layers the gain interfaces: IHasGain gives the current gain, its label and a real value model,
 * while the mic and line variants each add their own IChannelGainVm. IHasMicLineSwitch combines
 * both and adds a selector control between them.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasGain
	{
		 RealValueViewModel RealValVm { get; }
		 ISelectableRealValue CurrentGain { get; }
		 ValueDisplayStringViewModel CurrentGainLabel { get; }
	}

    public interface IHasMicGain : IHasGain
    {
        IChannelGainVm MicViewModel { get; }
    }

    public interface IHasLineGain : IHasGain
    {
        IChannelGainVm LineViewModel { get; }
    }
    
    public interface IHasMicLineSwitch: IHasMicGain, IHasLineGain
    {
        EnumValueNameAssignerControlViewModel MicLineSelect { get; }
    }

  //each channel instance has a gain container
	public interface IChannelGainVm
	{
		 ISelectableRealValue Gain { get; }
		 ValueDisplayStringViewModel GainLabel { get; }
	}
}
