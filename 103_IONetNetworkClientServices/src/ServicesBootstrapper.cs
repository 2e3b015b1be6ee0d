/*
 * Defines an MEF bootstrap component that, when constructed, builds and opens every imported
 * service descriptor, including those of the labelling, logicals and tagging services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib.Platform.Composition;


namespace IONet.NetworkClientServices
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class ServicesBootstrapper : IDisposable, IServerBootstrapComponent
    {
        /// <summary>
        /// Requiring LogicalsManager makes MEF create that shared part first, so
        /// LogicalsManager.Instance is set before any service is opened.
        /// </summary>
        [ImportingConstructor]
        private ServicesBootstrapper(
            LogicalsManager logicalsManager,
            [ImportMany]
                IEnumerable<IDescribesService> services)
        {
            TraceConstruction();

            foreach (var service in services)
            {
                service.BuildAndOpenManagedService();
            }
        }

        public void TraceConstruction() => this.TraceConstructionExtension();

        public void Dispose() => Dispose(true);

        private void Dispose(bool disposing)
        {
        }
    }
}
