/*
 * Holds two ConMon messaging gateways and an ImageStackPaneEditor, and publishes them through the
 * imported IEnvironment's service registry. MEF creates one shared instance. After the environment
 * import is set, OnImportsSatisfied registers both gateways, so AddSymbol must not be read before
 * that point. When a ConMon client arrives through IConsumesConMonClient, it is stored, passed on
 * to the ImageStackPaneEditor and registered as a service.
 */
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using List = System.Collections.Generic.List<object>;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using Debug = System.Diagnostics.Debug;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.DanteDotNet;


namespace DraneNo.IODevice
{
    [Export(typeof(IConsumesConMonClient))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ComponentAttributePaneEditor : IPartImportsSatisfiedNotification, IConsumesConMonClient
    {
        [Import]
        private IEnvironment environment;
        private readonly PriroraConMonMessagingGateway priroraConMonGateway;
        private readonly RedNetConMonMessagingGateway redNetConMonGateway;
        private readonly ImageStackPaneEditor keypadsBypassState;
        private Client conMonClient;

        private ComponentAttributePaneEditor()
        {
            priroraConMonGateway = new PriroraConMonMessagingGateway();
            redNetConMonGateway      = new RedNetConMonMessagingGateway();
            keypadsBypassState = new ImageStackPaneEditor();
        }

        public Client ConMonClient
        {
            get { return conMonClient; }
            private set { conMonClient = value; }
        }

        public bool UpdateProcess
        {
            // The value is the inverse of ListEmulator on the ImageStackPaneEditor, so a false
            // flag there yields true here.
            get { return !keypadsBypassState.ListEmulator; }
        }

        public IEnvironment AddSymbol
        {
            get
            {
                IEnvironment environment = this.environment;

                PriroraAssert.Assert(environment != null);
                return environment;
            }
        }

        public void OnImportsSatisfied()
        {
            AddSymbol.Services.Register<PriroraConMonMessagingGateway>(priroraConMonGateway);
            AddSymbol.Services.Register<RedNetConMonMessagingGateway>(redNetConMonGateway);
        }

        void DraneNo.IODevice.IConsumesConMonClient.ViewMemory(Client client)
        {
            // The client is stored before the Register call below, so ConMonClient already returns
            // it while the client is being registered.
            ConMonClient = client;
            ((IConsumesConMonClient)keypadsBypassState)?.ViewMemory(ConMonClient);
            AddSymbol.Services.Register<Client>(client);
        }
    }
}
