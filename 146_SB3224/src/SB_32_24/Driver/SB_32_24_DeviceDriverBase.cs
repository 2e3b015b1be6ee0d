/*
 * Provides the shared base for the SB 32.24 drivers. It supplies the AES and diagnostic event
 * builders and builds Dante modules and then channel switch inputs, using the counts from the
 * attribute on the concrete driver. It names the Audio sub-host "Analogue" and meters the
 * routing-mapped input and output channels. Ownership goes through localOwnershipEnforcer, which
 * subclasses create and this class disposes.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    internal abstract class SB_32_24_DeviceDriverBase
        : PriroraDanteDeviceDriver, IOwnable
    {
        /// <summary>
        /// A subclass assigns this, as the B driver does in BuildDeviceParameters; until then
        /// IOwnable returns null.
        /// </summary>
        protected LocalOwnershipEnforcer localOwnershipEnforcer;

        protected abstract LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter();

        #region Con/Destructors
        protected SB_32_24_DeviceDriverBase(IHostsDevices host,
            ushort indexOnHost)
            : base(host, indexOnHost)
        {
            // This runs inside the base constructor chain, before any derived constructor body
            // executes.
            FinishInit();
        }
        #endregion

        public override bool ShouldAnnounceOverheating
        {
            get
            {
                // Always false for these drivers.
                return false;
            }
        }

        #region IOwnable Members
        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                return localOwnershipEnforcer?.OwnershipContext;
            }
        }
        #endregion

        #region IO Methods
        protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
        {
            return new AesAudioIOBuilder();
        }

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        {
            return new SB_32_24_DiagnosticEventsBuilder();
        }

        private void BuildChannelSwitchInputs()
        {
            // The attribute is read from the runtime type of this driver; a count the attribute
            // leaves out comes back as 0.
            ushort channelSwitchCount = SB_32_24_SpecificationAttribute.GetValue(
                    this,
                    attr => attr.ChannelSwitchCount);
            // With a count of 0, no ChannelSwitch collection is built or attached at all.
            if (channelSwitchCount > 0)
            {
                // The builder is disposed as soon as the collection has been built and attached.
                using (var builder =
                    new ChannelSwitchInputBuilder { Count = channelSwitchCount })
                {
                    BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitch, builder);
                }
            }
        }

        private void BuildDanteModules()
        {
            ushort danteModuleCount = SB_32_24_SpecificationAttribute.GetValue(
                    this,
                    attr => attr.DanteModuleCount);
            if (danteModuleCount > 0)
            {
                using (var builder = new DanteModuleBuilder { Count = danteModuleCount })
                {
                    BuildAndAttachDeviceIOCollection(SubHostId.DanteModule, builder);
                }
            }
        }

        protected override void BuildAndRegisterMiscIO()
        {
            // Dante modules are built before channel switch inputs.
            BuildDanteModules();
            BuildChannelSwitchInputs();
        }

        protected override string NameFromSubHostId(SubHostId subHostId)
        {
            if (subHostId == SubHostId.Audio)
            {
                // Only the Audio sub-host is renamed; every other id uses the base name.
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
        #endregion

        public override IEnumerable<IMeterable> MeteredComponents
        {
            get
            {
                // New providers are created on each read, and input channels come before output
                // channels in the result.
                return GetInputAudioChannelDrivers().RoutingMappedChannels
                    .Concat(GetOutputAudioChannelDrivers().RoutingMappedChannels)
                    .Cast<IMeterable>();
            }
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The enforcer is disposed only on explicit disposal. The finally block makes
                    // sure base disposal still runs if this step throws.
                    localOwnershipEnforcer?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

    }
}
