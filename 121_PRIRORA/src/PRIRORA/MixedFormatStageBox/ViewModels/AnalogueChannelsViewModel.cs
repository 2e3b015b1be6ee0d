/*
 * Builds the analogue input and output channel view models for one box, numbering channels from 1
 * and choosing each input's type from the mic-channel list and the line-gain flag. Both sets are
 * exposed as read-only observable collections, and every channel plus a clip LED is registered as
 * a child of this container. Selected input and output channels are held separately, raise change
 * notifications, and can be cleared through SetSelectedChannel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib.Collections;
using FunctionInfo = global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public class AnalogueChannelsViewModel : ContainerViewModel, IChannelsVm, IHasChannelSignalLevels
	{
		private readonly LedAssignerControlViewModel anySignalClipped;
		private readonly ReadOnlyObservableCollection<IChannelVm> inputs;
		private readonly ReadOnlyObservableCollection<IChannelVm> outputs;
		private IChannelVm selectedInputChannel;
		private IChannelVm selectedOutputChannel;

		#region Construction and Initialization
		/// <summary>
		/// Zero counts give empty collections. Enumerable.Range(1, count) numbers channels 1 to
		/// count. For example, count 4, mics {2,4} and lineOnlyInputsHaveGain true yield line-gain
		/// 1, mic 2, line-gain 3, mic 4. Mic-list numbers outside 1..count match no channel and are
		/// ignored.
		/// </summary>
		public AnalogueChannelsViewModel(UInt16 analogueInputCount = 0, UInt16 analogueOutputCount = 0,
		                                 UInt16[] analogueInputsWithMic = null, Boolean lineOnlyInputsHaveGain = false)
		{
			AddChildren(anySignalClipped = new LedAssignerControlViewModel());

			// These lists sort the inputs by concrete type as they are created, so they can be
			// added as children in type groups once the collection is built.
			var mics = new List<AnalogueInputChannelWithMicViewModel>();
			var lines = new List<AnalogueInputChannelWithLineGainViewModel>();
			var nomics = new List<AnalogueInputChannelWithoutMicViewModel>();

			var tmpInputs = new ObservableCollection<IChannelVm>();
			// The selector fills mics, lines and nomics as a side effect. The AddChildren calls
			// below see those entries only because this enumeration has already run.
			tmpInputs.AddRange(Enumerable.Range(1, analogueInputCount).Select<int, IChannelVm>(u =>
			{
				// Membership in the mic list takes precedence over lineOnlyInputsHaveGain. A null
				// list means no input gets a mic.
				if (analogueInputsWithMic != null && Array.Exists(analogueInputsWithMic, anInt => anInt == u))
				{
					var newLine = new AnalogueInputChannelWithMicViewModel {ChannelNumber = u};
					mics.Add(newLine);
					return newLine;
				}

				// A non-mic input gets line gain only when the flag is set; otherwise it falls
				// through to the plain line type.
				if (lineOnlyInputsHaveGain)
				{
					var newLine = new AnalogueInputChannelWithLineGainViewModel {ChannelNumber = u};
					lines.Add(newLine);
					return newLine;
				}

				var newPlainLine = new AnalogueInputChannelWithoutMicViewModel {ChannelNumber = u};
				nomics.Add(newPlainLine);
				return newPlainLine;
			}));
			// Nothing else keeps tmpInputs, so the set of inputs is fixed after construction.
			inputs = new ReadOnlyObservableCollection<IChannelVm>(tmpInputs);

			// Children are registered by type group (mic, then line-gain, then plain), not by
			// channel number. In the example above the child order is 2, 4, 1, 3.
			AddChildren(from input in mics select (ViewModel) input);
			AddChildren(from input in lines select (ViewModel) input);
			AddChildren(from input in nomics select (ViewModel) input);

			// Outputs are all of one type, numbered 1 to analogueOutputCount.
			var tmpOutputs = new ObservableCollection<IChannelVm>(
				from u in Enumerable.Range(1, analogueOutputCount) select new AnalogueOutputChannelViewModel {ChannelNumber = u});
			outputs = new ReadOnlyObservableCollection<IChannelVm>(tmpOutputs);

			// tmpOutputs holds IChannelVm, so each item is cast back to its concrete type before
			// being registered.
			AddChildren(from output in tmpOutputs select (AnalogueOutputChannelViewModel) output);        
		}

		/// <summary>
		/// As above, for a box that says whether its inputs' headroom may be changed (the A16.D16 says not).
		/// </summary>
		public AnalogueChannelsViewModel(UInt16 analogueInputCount, UInt16 analogueOutputCount, UInt16[] analogueInputsWithMic,
		                                 Boolean allowsHeadroomChange, Boolean lineOnlyInputsHaveGain = false)
			: this(analogueInputCount, analogueOutputCount, analogueInputsWithMic, lineOnlyInputsHaveGain)
		{
			// This runs after the chained constructor has built every channel. Without this
			// constructor, AllowsHeadroomChange keeps its default of true.
			AllowsHeadroomChange = allowsHeadroomChange;
		}
		#endregion

		#region Public Properties
		/// <summary>Whether the inputs' headroom may be changed: yes unless the box says not.</summary>
		public Boolean AllowsHeadroomChange { get; } = true;

		[FunctionInfo("AnySignalClipped")]
		public LedAssignerControlViewModel AnySignalClipped
		{
			get { return anySignalClipped; }
		}

		[AssignableComponent("Inputs")]
		public ReadOnlyObservableCollection<IChannelVm> Inputs
		{
			get { return inputs; }
		}

		[AssignableComponent("Outputs")]
		public ReadOnlyObservableCollection<IChannelVm> Outputs
		{
			get { return outputs; }
		}

		public IChannelVm SelectedInputChannel
		{
			get { return selectedInputChannel; }
			set
			{
				// This is a reference comparison on the interface, so reassigning the same channel
				// raises no PropertyChanged.
				if (value == selectedInputChannel)
					return;
				selectedInputChannel = value;
				OnPropertyChanged("SelectedInputChannel");
			}
		}

		public IChannelVm SelectedOutputChannel
		{
			get { return selectedOutputChannel; }
			set
			{
				if (value == selectedOutputChannel)
					return;
				selectedOutputChannel = value;
				OnPropertyChanged("SelectedOutputChannel");
			}
		}
		#endregion

		// use when the channel in series can change from input to output etc
		public void SetSelectedChannel(Boolean isInput, Boolean isOutput, Boolean reset)
		{
			// With reset false nothing changes. The two flags choose which selection to clear, and
			// both can be cleared in one call. Clearing goes through the setters, so a
			// notification fires only if a channel was selected.
			if (isInput && reset)
				SelectedInputChannel = null;
			if (isOutput && reset)
				SelectedOutputChannel = null;
		}
	}
}
