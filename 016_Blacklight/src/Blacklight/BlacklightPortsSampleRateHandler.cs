/*
 * A MEF-exported bootstrap component that re-registers primary port drivers whenever the
 * environment reports a sample-rate change. It subscribes in its constructor. On each change it
 * selects the primary drivers of Main DSP rank from the drivers manager and hands them to the
 * registrar. On the broadcast family it does nothing.
 */
namespace Blacklight
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.IODevice;
    using PRIRORA.NetworkTypes.Redundancy;
    using PRIRORA.UtilsLib.Platform.Composition;
    using PRIRORA.Blacklight;
    using Options;

    [Export(typeof(IServerBootstrapComponent))]
    internal class BlacklightPortsSampleRateHandler : ServerBootstrapComponent
    {
        private readonly BlacklightPortsRegistrar _serializer;

        private readonly BlacklightPortDriversManager _portDriversManager;

        [ImportingConstructor]
        public BlacklightPortsSampleRateHandler(BlacklightPortsRegistrar serializer, BlacklightPortDriversManager portDriversManager,
            IBlacklightEnvironment environment)
        {
            _serializer = serializer;
            _portDriversManager = portDriversManager;
            // The subscription is made during composition, so re-registration is active as soon as
            // the component is constructed.
            environment.SampleRateStatus.SampleRateChanged += this.OnSampleRateChanged;
        }

        private void ConfigurePrimaryPorts()
        {
            // Only PrimaryBlacklightPortDriver instances on the Main rank are passed on. The Where
            // query is lazy and is evaluated when the registrar enumerates it.
            var varPublicPrimaryPorts = _portDriversManager.AllBlacklightPortDrivers.OfType<PrimaryBlacklightPortDriver>().Where(it => it.DspCoreRedundancyRank == RedundancyRank.Main);
            _serializer.RegisterBlacklightPorts(varPublicPrimaryPorts);
        }

        private void OnSampleRateChanged(object sender, SampleRateEventArgs e)
        {
            // Broadcast-family systems skip re-registration entirely.
            if (Options.IsBroadcastFamily)
            {
                return;
            }

            this.ConfigurePrimaryPorts();
        }
    }
}
