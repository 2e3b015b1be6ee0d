/*
 * Shared base for the drivers that builds the miscellaneous IO and exposes metering and ownership.
 * It supplies the AES and diagnostic-event builders. BuildAndRegisterMiscIO creates Dante modules
 * and then channel switches, each only when the specification attribute gives a nonzero count.
 * Each builder is disposed as soon as its collection is attached. The ownership context comes from
 * LocalOwnershipSingleton, which Dispose releases.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    /// <summary> 
    /// Base class for the SB 32.24 device drivers.
    /// </summary>
    internal abstract class XmlFileProviderPaneEditor : PriroraDanteDeviceDriver, IOwnable
    {                                               
        protected LocalOwnershipEnforcer LocalOwnershipSingleton;

        protected abstract LocalOwnershipStateDeviceParameter UpdateProjectAndSplitFunction();

        protected XmlFileProviderPaneEditor(IHostsDevices host, ushort indexOnHost) 
            : base(host, indexOnHost)
        { 
            FinishInit();
        }
         
        public override bool ShouldAnnounceOverheating => false;

        /// <summary>
        /// Explicit interface member, so it is reachable only through IOwnable. It yields null
        /// while LocalOwnershipSingleton is null.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => LocalOwnershipSingleton?.OwnershipContext;

        protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
        { 
            return new ConfigSettingsPaneEditor();
        }

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        { 
            return new ProjectInfoPaneEditor();
        }

        private void ClearControlAndSplitFunction()
        {
            var switchCount =
                SB_32_24_SpecificationAttribute.GetValue<ushort>(this, spec => spec.ChannelSwitchCount);
            // A count of zero builds nothing and attaches no ChannelSwitch collection.
            if (switchCount != 0) 
            { 
                // The using block disposes the builder right after its collection has been built
                // and attached.
                using (var channelSwitches = new SymbolInvokerPaneEditor {Count = switchCount})
                {
                    BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitch, channelSwitches);
                } 
            }
        }

        private void SplitSymbolAndSplitFunction()
        {
            // AssemblyFactoryPaneEditor builds the module numbered 2 as DanteModuleWithSrc and
            // every other number as DanteModule.
            var moduleCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(this, spec => spec.DanteModuleCount);
            if (moduleCount != 0)
            {
                using (var modules = new AssemblyFactoryPaneEditor {Count = moduleCount})
                {
                    BuildAndAttachDeviceIOCollection(SubHostId.DanteModule, modules);
                }
            }
        }

        protected override void BuildAndRegisterMiscIO()
        {
            SplitSymbolAndSplitFunction();
            ClearControlAndSplitFunction(); 
        }  

        protected override string NameFromSubHostId(SubHostId subHostId)
        {
            // Only the Analog sub-host gets the name "Analogue"; every other id uses the base
            // naming.
            if (subHostId == SubHostId.Analog)
            {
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

        public override System.Collections.Generic.IEnumerable<IMeterable> MeteredComponents
        {
            // Each read creates new input and output providers and lists input channels before
            // output channels. Cast throws if any routing-mapped channel is not IMeterable.
            get {return GetInputAudioChannelDrivers().RoutingMappedChannels.Concat(GetOutputAudioChannelDrivers().RoutingMappedChannels).Cast<IMeterable>();}
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The singleton is disposed only on an explicit dispose. The finally block runs
                // base.Dispose even if that call throws.
                if (disposing) LocalOwnershipSingleton?.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
} 
