namespace RedNetStageBox.Driver
{
#if TRACE
    using System;
	using System.Linq;
#endif
    using System.Diagnostics;

    using PRIRORA.IODevice;
    using PRIRORA.Severity;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.UtilsLib;
    using PRIRORA.DanteRedNetVendor.Device;
    using PRIRORA.DanteRedNetVendor.Implementation;
    using PRIRORA.DanteRedNetVendor.Implementation.Constants;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Parameters;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
    using PRIRORA.RedNetStageBox.Driver;

    [DeviceClassification("MP8R", false)]
	[DeviceSpecification(8, 0, 0, 0, 0, 0, ImplementsRedNetConMonProtocol = true)]
	internal sealed class Mp8rDeviceDriver : BaseDeviceDriver, IHostsDeviceParameters
	{
        #region Static

        private static readonly SeverityTraceSource InformationTraceSource = new SeverityTraceSource("MP8R_DeviceDriver(info)", SourceLevels.Information);

		private static readonly SeverityTraceSource ErrorTraceSource = new SeverityTraceSource("MP8R_DeviceDriver", SourceLevels.Error);

		#endregion

		public override SeverityTraceSource Trace => ErrorTraceSource;

		public override SeverityTraceSource InfoTrace => InformationTraceSource;

		bool IHostsDeviceParameters.CanBeWrittenTo => true;

		Families IHostsDeviceParameters.Family => Families.AudioDevice;

		string IHostsDeviceParameters.ParameterNamePrefix => "MP8R.";

		string IHostsDeviceParameters.ParameterNameSuffix => string.Empty;

		#region Construction

		private Mp8rDeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
		{
			LicensedFeaturesProviderRegistry.Instance.LicensedFeaturesChanged += this.OnLicensedFeaturesChanged;
        }

		#endregion

		protected override void BuildIOParameters()
		{
			var ioCollection = GetDeviceIOCollection((SubHostId)DefaultInputSubhost);

			if (ioCollection != null)
			{
				ioCollection.Inputs.ForEach(this.InitializeInputChannel);
			}

            ApplyLicenceState();

			base.BuildIOParameters();
		}

		private void ApplyLicenceState()
		{
			LicenceStateApplier licenceStateApplier = new LicenceStateApplier();
			licenceStateApplier.isLicensed = LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.LicencedRedNetProductMagmaTwoToEightHD);
			DeviceIOCollection ioCollection = GetDeviceIOCollection(DefaultInputSubhost);

            if (ioCollection == null)
			{
				return;
			}

            ioCollection.Inputs.ForEach(licenceStateApplier.ApplyToChannel);
        }

		private void OnLicensedFeaturesChanged(object sender, EventArgs e)
		{
			this.ApplyLicenceState();
		}

		public override void ProcessUnitChangeMessage(UnitChangeMessage message)
		{
			var unitChangeProcessor = new UnitChangeProcessor();
			
			unitChangeProcessor.Owner = this;
			unitChangeProcessor.UnitChangeMessage = message;
			
			GetDeviceIOCollection(DefaultInputSubhost).Inputs.ForEach(unitChangeProcessor.SynchroniseChannel);
        }

		private void InitializeInputChannel(DeviceIO io, int i)
		{
			var inputChannel = io as GenericDanteDeviceAudioInputChannel;

            if (inputChannel == null)
			{
				return;
			}

			var nameParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));
			var labelParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));

			labelParameter.UpdateReadOnly(this, true, true);

			inputChannel.NameParameter = nameParameter;
			inputChannel.LabelParameter = labelParameter;

			var gainParameter = new GainDeviceParameter(this.BuildDeviceParameterContext("MicGain"), new DecibelRange
			{
				LowerLimitDecibels = 10.0, UpperLimitDecibels = 65.0
			}, null, 10f);
			((ISupportsConMonValueManager)gainParameter).ConMonValueManager = new RedNetConMonValueManager(Command.Gain, ConMonDeviceHost.ConMonDevice as RedNetConMonDevice, (byte)i);

			var padParameter = new SwitchDeviceParameter(this.BuildDeviceParameterContext("Pad"), false);
			((ISupportsConMonValueManager)padParameter).ConMonValueManager = new RedNetConMonValueManager(Command.Pad, ConMonDeviceHost.ConMonDevice as RedNetConMonDevice, (byte)i);

			var phantomParameter = new SwitchDeviceParameter(this.BuildDeviceParameterContext("PhantomPower"), false);
			((ISupportsConMonValueManager)phantomParameter).ConMonValueManager = new RedNetConMonValueManager(Command.Phantom, ConMonDeviceHost.ConMonDevice as RedNetConMonDevice, (byte)i);

			var parameters = new DeviceParameter[] {nameParameter, labelParameter, gainParameter, padParameter, phantomParameter};

			parameters.ConfigureStatePropagationPolicy();

			inputChannel.AttachParameters(parameters);
        }

		internal sealed class Mp8rDeviceDriverFactory : DeviceDriverFactory
		{
			private readonly DanteDeviceClassification deviceClassification;

			internal Mp8rDeviceDriverFactory(Mp8rDeviceClassification mp8rDeviceClassification)
			{
				this.deviceClassification = mp8rDeviceClassification;
			}

			public override DanteDeviceClassification DeviceClassification => this.deviceClassification;

			public override Type DeviceType => typeof(Mp8rDeviceDriver);

			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
			{
				return new Mp8rDeviceDriver(host, indexOnHost);
			}
		}

		private sealed class LicenceStateApplier
		{
			public bool isLicensed;

			public void ApplyToChannel(DeviceIO input, int index)
			{
				foreach (var deviceParameter in input.DeviceParameters)
				{
					deviceParameter.UpdateReadOnly("RedNetMP8RLicence", !isLicensed, true);
				}
			}
        }

		private sealed class UnitChangeProcessor
		{
			public Mp8rDeviceDriver Owner;

			public UnitChangeMessage UnitChangeMessage;

			public void SynchroniseChannel(DeviceIO input, int i)
			{
				var deviceParameter = input.DeviceParameters.FirstOrDefault(this.IsGainParameter);

				var gainNow = UnitChangeMessage.ChannelBlocks[i].Gain;

				var gainChanged = deviceParameter?.ProcessNativeValue(gainNow);

				if (gainChanged == true)
				{
					(((ISupportsConMonValueManager)deviceParameter).ConMonValueManager as RedNetConMonValueManager)?.SetReceivedState(gainNow);
                }

				this.Owner.Trace.TraceInformation($"{i} Gain: {gainNow} (set? = {gainChanged})");

				var padDeviceParameter = input.DeviceParameters.FirstOrDefault(this.IsPadParameter);

				var padNow = UnitChangeMessage.ChannelBlocks[i].MicPad > 0;

				var padChanged = padDeviceParameter?.ProcessNativeValue(padNow);

				if (padChanged == true)
				{
					(((ISupportsConMonValueManager)padDeviceParameter).ConMonValueManager as RedNetConMonValueManager)?.SetReceivedState(padNow);
                }

				this.Owner.Trace.TraceInformation($"{i} Pad: {UnitChangeMessage.ChannelBlocks[i].MicPad} (set? = {padChanged})");
				
				var phantomDeviceParameter = input.DeviceParameters.FirstOrDefault(IsPhantomParameter);

				var phantomPowerNow = UnitChangeMessage.ChannelBlocks[i].Phantom > 0;

				var phantomChanged = phantomDeviceParameter?.ProcessNativeValue(phantomPowerNow);

				if (phantomChanged == true)
				{
					(((ISupportsConMonValueManager)phantomDeviceParameter).ConMonValueManager as RedNetConMonValueManager)?.SetReceivedState(phantomPowerNow);
				}

				this.Owner.Trace.TraceInformation($"{i} Phantom: {UnitChangeMessage.ChannelBlocks[i].Phantom} (set? = {phantomChanged})");
			}

			internal bool IsGainParameter(DeviceParameter q)
			{
				return q.Name.Equals(this.Owner.BuildDeviceParameterName("MicGain"));
			}

			internal bool IsPadParameter(DeviceParameter q)
			{
				return q.Name.Equals(this.Owner.BuildDeviceParameterName("Pad"));
			}

			internal bool IsPhantomParameter(DeviceParameter q)
			{ 
				return q.Name.Equals(this.Owner.BuildDeviceParameterName("PhantomPower"));
            }
		}
	}
}
