/*
 * Builds the view model tree for one input channel. The channel holds name, label, reset-label and
 * pad controls plus a mic section. The mic section holds phantom power, a gain label and a gain
 * component, which pairs a select switch with a real-valued control. Each constructor registers
 * its parts through AddChildren. Attributes on the classes and properties give the assigner the
 * names and scope prefixes of these parts. The last properties of the channel reach through the
 * mic section to its gain.
 */
using System.ComponentModel;
using PRIRORA.RedNetStageBox.ViewModels.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RedNetStageBox.ViewModels
{
	public class InputChannelMicGainViewModel : ContainerViewModel, ISelectableRealValue, INotifyPropertyChanged
	{
		readonly RealAssignerControlViewModel _realValueViewModel;
		readonly LedSwitchAssignerControlViewModel _selectViewModel;
		public InputChannelMicGainViewModel()
		{
			// Each field is assigned inside the array initializer, so it is stored and registered
			// as a child in one step.
			AddChildren(new ViewModel[]{
				_selectViewModel = new LedSwitchAssignerControlViewModel(),
				_realValueViewModel = new RealAssignerControlViewModel()
			});

		}

		[MP8R_AssignableParameter("Value", "MicGain")]
		public RealAssignerControlViewModel RealValueViewModel => _realValueViewModel;

		public LedSwitchAssignerControlViewModel SelectViewModel => _selectViewModel;

		/// <summary>
		/// This gain has no secondary value, so this is always null.
		/// </summary>
		public RealAssignerControlViewModel SecondaryRealValueViewModel => null;
	}

	[ScopeNamePrefix("Mic.")]
	public class InputChannelMicViewModel : ContainerViewModel, IChannelGainVm, IHasPhantomPower
	{
		readonly ISelectableRealValue _gain;
		readonly ValueDisplayStringViewModel _gainLabel;
		readonly LedSwitchAssignerControlViewModel _phantomPower;

		public InputChannelMicViewModel()
		{
			AddChildren(new ViewModel[]{
				_phantomPower = new LedSwitchAssignerControlViewModel(),
				_gainLabel = new ValueDisplayStringViewModel(),
				(_gain = new InputChannelMicGainViewModel()) as ViewModel});
		}

		[AssignableComponent("Gain")]
		public ISelectableRealValue Gain => _gain;

		public ValueDisplayStringViewModel GainLabel => _gainLabel;

		[MP8R_AssignableParameter("PhantomPower")]
		public LedSwitchAssignerControlViewModel PhantomPower => _phantomPower;
	}

	[ScopeNamePrefix("Input.")]
	public class InputChannelViewModel : ContainerViewModel, IInputChannelVm, IChannelVm, IHasMicGain,IHasGain,IHasPad
	{
		int _channelNumber;
		readonly LabelDisplayViewModel _name;
		readonly ValueDisplayStringViewModel _label;
		readonly LedSwitchAssignerControlViewModel _resetLabel;
		readonly IChannelGainVm _mic;
		readonly LedSwitchAssignerControlViewModel _padEnable;
		public InputChannelViewModel()
		{
			AddChildren(new ViewModel[]{
				_name = new LabelDisplayViewModel(),
				_label = new ValueDisplayStringViewModel(),
				_resetLabel = new LedSwitchAssignerControlViewModel(),
				_padEnable = new LedSwitchAssignerControlViewModel(),
				(_mic = new InputChannelMicViewModel()) as ViewModel
			});
		}

		/// <summary>
		/// ChannelsViewModel sets this from 1 upward when it creates the channels.
		/// </summary>
		[ScopeIndexSpecifierProperty]
		public int ChannelNumber
		{
			get { return _channelNumber; }
			set { _channelNumber = value; }
		}

		[MP8R_AssignableParameter("Name")]
		public LabelDisplayViewModel Name => _name;

		[MP8R_AssignableParameter("Label")]
		public ValueDisplayStringViewModel Label => _label;	

		public LedSwitchAssignerControlViewModel ResetLabel => _resetLabel;

		[AssignableComponent("Mic")]
		public IChannelGainVm MicViewModel => _mic;

		[MP8R_AssignableParameter("Pad")]
		public LedSwitchAssignerControlViewModel PadEnable => _padEnable;

		/// <summary>
		/// Only MicViewModel is null-checked; the constructor always sets it, and the chain then
		/// goes through Gain and RealValueViewModel to Value.
		/// </summary>
		public RealValueViewModel RealValVm => MicViewModel?.Gain.RealValueViewModel.Value;

		public ISelectableRealValue CurrentGain => MicViewModel?.Gain;

		public ValueDisplayStringViewModel CurrentGainLabel => MicViewModel?.GainLabel;
	}
}
