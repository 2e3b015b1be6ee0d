/*
 * Wires ConMon messaging into the shared device environment. It imports the IEnvironment service
 * and registers its two messaging gateways with that environment's services once MEF has filled
 * the import. When handed a ConMon client, it keeps the client, passes it to its ConMonAssistant
 * and registers it as well.
 */
namespace DraneNo.IODevice
{
    using System.ComponentModel.Composition;

    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.DanteRedNetVendor.Device;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.UtilsLib;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IConsumesConMonClient))]
    [Export]
    internal sealed class IntegrationEnvironment : IPartImportsSatisfiedNotification,
        IConsumesConMonClient
    {
        // Fields
        [Import]
        private PRIRORA.IODevice.IEnvironment serviceEngine;

        private readonly PriroraConMonMessagingGateway priroraConMonMessagingGateway;
        private readonly RedNetConMonMessagingGateway redNetConMonMessagingGateway;
        private readonly ConMonAssistant conMonAssistant;

        // Constructors
        private IntegrationEnvironment()
        {
            this.priroraConMonMessagingGateway = new PriroraConMonMessagingGateway();
            this.redNetConMonMessagingGateway = new RedNetConMonMessagingGateway();
            this.conMonAssistant = new ConMonAssistant();
        }

        // Properties
        public PRIRORA.DanteDotNet.ConMon.Client ConMonClient { get; private set; }

        public bool ExitEmulator
        {
            get
            {
                // True whenever the assistant's InsertEditor is false.
                return !this.conMonAssistant.InsertEditor;
            }
        }

        public PRIRORA.IODevice.IEnvironment ListEmulator
        {
            get
            {
                var sienna = this.serviceEngine;
                PriroraAssert.Assert(sienna != null);
                return sienna;
            }
        }

        // Methods
        public void OnImportsSatisfied()
        {
            // This runs only after the import is set, which is why registration happens here and
            // not in the constructor.
            this.ListEmulator.Services.Register(this.priroraConMonMessagingGateway);
            this.ListEmulator.Services.Register(this.redNetConMonMessagingGateway);
        }

        void IConsumesConMonClient.ViewMemory(Client conMonClient)
        {
            // The property is set first so that the assistant and the service registration both
            // receive the same client.
            this.ConMonClient = conMonClient;
            ((IConsumesConMonClient)this.conMonAssistant)?.ViewMemory(this.ConMonClient);
            this.ListEmulator.Services.Register(conMonClient);
        }
    }
}
