using System.ComponentModel.Composition;

using DspIO = PRIRORA.DspIO;
using UtilsLib = PRIRORA.UtilsLib;
using Composition = PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
    /// <summary>
    /// Implements support for the refresh of DSP route names when they change.
    /// </summary>
    [Export(typeof(Composition.IServerBootstrapComponent)), Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class DspRouteNamesRefreshment : Composition.ServerBootstrapComponent
    {
        
        /// <summary>
        /// The static instance holds the most recently composed part; it is null until composition
        /// has created one.
        /// </summary>
        private static DspRouteNamesRefreshment instance;

        [ImportingConstructor]
        private DspRouteNamesRefreshment(
            [Import] DspIO.DspSignalRouter signalRouter)
        {
            // Instance is set from the constructor so code outside composition can reach the
            // shared part.
            Instance = this;
        }

        public static DspRouteNamesRefreshment Instance {
            get { return instance; }
            private set { instance = value; }
        }

        public DspSourceRouteNamesRefresher ConfigureHandling(
            DspSourceRouteNamesRefresher.IHandler sourceRefreshHandler)
        {
            UtilsLib.PriroraAssert.Assert(sourceRefreshHandler != null, "sourceRefreshHandler != null");
            // Every call makes a new refresher, which adds itself to the notifier, so calling
            // twice with the same handler registers it twice.
            var refresher = new DspSourceRouteNamesRefresher(sourceRefreshHandler);
            return refresher;
        }

        public DspDestRouteNamesRefresher ConfigureHandling(
            DspDestRouteNamesRefresher.IHandler destRefreshHandler)
        {
            UtilsLib.PriroraAssert.Assert(destRefreshHandler != null, "destRefreshHandler != null");
            var refresher = new DspDestRouteNamesRefresher(destRefreshHandler);
            return refresher;
        }
    }
}
