/*
 * Models a D64 stage box for the UI, exposing ownership, AES channel pairs, two PSUs and one
 * temperature sensor as assignable components. The public constructor fixes both channel counts at
 * 64, and the private one builds and registers the children and subscribes to sample-rate changes.
 * Whenever the sample rate changes, each input and output pair is re-enabled or disabled. At rate
 * Four, only pairs whose Index is at most half their pair count stay enabled.
 */
using System;
using System.Collections.ObjectModel;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.D64.ViewModels
{
	[DeviceClassification("D64", false)]
	[ScopeRegularity(Regularity)]
	[ScopeNamePrefix("NetIoD64.")]
	public class D64_ViewModel : MixedFormatStageBoxViewModel, IOwnable, IHasPsus, IHasAesChannels
	{
		private IOwnership ownership;

		[AssignableComponent("Ownership")]
		public IOwnership Ownership
		{
			get
			{
				return ownership;
			}
			private set
			{
				ownership = value;
			}
		}

		private IAesChannelsVm aesChannels;

		[AssignableComponent("AesChannels")]
		public IAesChannelsVm AesChannels
		{
			get
			{
				return aesChannels;
			}
			private set
			{
				aesChannels = value;
			}
		}

		private ReadOnlyObservableCollection<PsuViewModel> psus;

		[AssignableComponent("PSUs")]
		public ReadOnlyObservableCollection<PsuViewModel> Psus
		{
			get
			{
				return psus;
			}
			private set
			{
				psus = value;
			}
		}

		private ReadOnlyObservableCollection<TemperatureSensorViewModel> temperatureSensors;

		[AssignableComponent("Temperatures")]
		public ReadOnlyObservableCollection<TemperatureSensorViewModel> TemperatureSensors
		{
			get
			{
				return temperatureSensors;
			}
			private set
			{
				temperatureSensors = value;
			}
		}

		public D64_ViewModel()
			:this(64, 64)
		{
		}

		private D64_ViewModel(ushort inputChannels, ushort outputChannels)
		{
			SampleRate.ValueChanged += OnSampleRateChanged;
			Psus = BuildCollection(2, number => new PsuViewModel { Number = number });
			TemperatureSensors = BuildCollection(1, number => new TemperatureSensorViewModel() { Number = number });

			AddChildren(Psus);
			AddChildren(TemperatureSensors);
			// The properties are assigned inline, and the concrete instances are passed to
			// AddChildren; the as-casts cannot yield null because both objects were just created
			// as those types.
			AddChildren((Ownership = new DeviceOwnershipViewModel()) as DeviceOwnershipViewModel, (AesChannels = new DigitalChannelsViewModel(inputChannels, outputChannels)) as DigitalChannelsViewModel);
		}

		[ScopeRegularSpecifierProperty]
		public int Regular
		{
			// Offsets Index by one, so a device at Index 0 reports Regular 1 to the scope
			// attribute.
			get { return Index + 1; }
		}

		private void OnSampleRateChanged(object sender, EventArgs e)
		{
			foreach (IChannelPairVm channel in this.AesChannels.AesInputPairs)
			{
                var accessor = channel as DigitalInputChannelPairViewModel;

                // Pairs of other types are skipped. With 32 input pairs at rate Four, pairs with
                // Index up to 16 stay enabled and later ones are disabled.
                if (accessor != null) accessor.Enabled = (this.SampleRate.Value != NetworkTypes.SampleRate.Four) ? true : (accessor.Index <= AesChannels.AesInputPairs.Count / 2);
            }

			foreach (IChannelPairVm channel in this.AesChannels.AesOutputPairs)
			{
				var accessor = channel as DigitalOutputChannelPairViewModel;

                // The output pairs follow the same rule, measured against the output pair count.
                if (accessor != null) accessor.Enabled = (this.SampleRate.Value != NetworkTypes.SampleRate.Four) ? true : (accessor.Index <= AesChannels.AesOutputPairs.Count / 2);
            }
		}
	}
}
