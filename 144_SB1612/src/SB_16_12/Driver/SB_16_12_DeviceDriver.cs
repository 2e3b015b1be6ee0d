/*
 * Abstract base for SB_16_12 device drivers that fills in the hooks of the generic Dante driver.
 * It supplies builders for AES channels and diagnostic events, builds extra IO for Dante modules
 * and channel-switch inputs, and meters routed channels. Counts for the extra IO come from
 * SB_16_12_SpecificationAttribute on the driver, and a count of zero builds nothing. Ownership
 * goes to m_ownershipEnforcer, which this class never assigns. A subclass must therefore set it
 * before OwnershipContext or Dispose is used.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.WelveZo;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.WelveZo.Device;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	internal abstract class SB_16_12_DeviceDriver : PriroraDanteDeviceDriver, IOwnable
	{
		protected LocalOwnershipEnforcer m_ownershipEnforcer;

		protected abstract LocalOwnershipStateDeviceParameter CreateLocalOwnershipStateParameter();

		protected SB_16_12_DeviceDriver(IHostsDevices host, ushort deviceId) : base(host, deviceId)
		{
			base.FinishInit();
		}

		public override bool ShouldAnnounceOverheating
		{
			get { return false; }
		}

		IOwnershipContext IOwnable.OwnershipContext
		{
			get { return m_ownershipEnforcer.OwnershipContext; }
		}

		protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
		{
			return new AesIOBuilder();
		}

		protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
		{
			return new DiagnosticEventsIOBuilder();
		}

		private void BuildChannelSwitchInputs()
		{
			// Integer division: 12 AES inputs give 6 switch inputs, and 1 AES input gives 0, so
			// nothing is built.
			ushort switchInputCount = (ushort)(SB_16_12_SpecificationAttribute.GetValue<ushort>(this, (x) => x.AesInputCount) / 2);
			if (switchInputCount != 0)
			{
				using (ChannelSwitchInputIOBuilder channelSwitchInputIOBuilder = new ChannelSwitchInputIOBuilder() { Count = switchInputCount })
					BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitch, channelSwitchInputIOBuilder);
			}
		}

		private void BuildDanteModules()
		{
			ushort value = SB_16_12_SpecificationAttribute.GetValue<ushort>(this, (x) => x.DanteModuleCount);
			if (value != 0)
			{
				using (DanteModuleIOBuilder danteModuleDeviceIOBuilder = new DanteModuleIOBuilder() { Count = value })
					BuildAndAttachDeviceIOCollection(SubHostId.DanteModule, danteModuleDeviceIOBuilder);
			}
		}

		protected override void BuildAndRegisterMiscIO()
		{
			BuildDanteModules();
			BuildChannelSwitchInputs();
		}

		protected override string NameFromSubHostId(SubHostId subHostId)
		{
			if (subHostId == SubHostId.Audio)
			{
				// The audio sub-host is named "Analogue"; every other sub-host keeps the base
				// name.
				return "Analogue";
			}
			return base.NameFromSubHostId(subHostId);
		}

		public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers()
		{
			return new InputAudioChannelDriversProvider(this);
		}

		public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers()
		{
			return new OutputAudioChannelDriversProvider(this);
		}

		public override IEnumerable<IMeterable> MeteredComponents
		{
			// Yields the routing-mapped input channels, then the output channels; each read
			// creates new provider objects.
			get { return Enumerable.Cast<IMeterable>(this.GetInputAudioChannelDrivers().RoutingMappedChannels.Concat<DanteDeviceIO>(this.GetOutputAudioChannelDrivers().RoutingMappedChannels)); }
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// The finally block runs base disposal even if disposing the enforcer throws.
				if (disposing)
					this.m_ownershipEnforcer.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
