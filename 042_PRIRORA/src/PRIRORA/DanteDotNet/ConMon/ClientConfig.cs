using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// Configuration of the Native ConMon client
    /// </summary>
    public class ClientConfig : DanteFacade.ConMon.ClientConfig
    {
        /// <summary>
        /// Vendor Message Handler Collection is used by the Native ConMon client to handle incoming control and monitoring
        /// messages based on the vendor ID
        /// </summary>
        readonly VendorMessageHandlerCollection vendorMessageHandlerCollection;
        /// <summary>
        /// Passed on unchanged to the client's base handler when the client is built.
        /// </summary>
        readonly AudinateVendorMessagesHandler audinateVendorMessagesHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="vendorMessageHandlerCollection"></param>
        /// <param name="audinateVendorMessagesHandler"></param>
        public ClientConfig( string name, VendorMessageHandlerCollection vendorMessageHandlerCollection, AudinateVendorMessagesHandler audinateVendorMessagesHandler )
            : base( name )
        {
            // Either handler may be null. The client tolerates a null collection, because its
            // lookup uses ?. before GetHandler.
            this.vendorMessageHandlerCollection = vendorMessageHandlerCollection;
            this.audinateVendorMessagesHandler = audinateVendorMessagesHandler;
        }

        /// <summary>
        /// Accessor for vendor message handler collection
        /// </summary>
        public VendorMessageHandlerCollection VendorMessageHandlerCollection
        {
            get { return vendorMessageHandlerCollection; }
        }

        /// <summary>
        /// Accessor for Audinate vendor message handlers
        /// </summary>
        public AudinateVendorMessagesHandler AudinateVendorMessagesHandler
        {
            get { return audinateVendorMessagesHandler; }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="canDisposeManagedResources"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose( bool canDisposeManagedResources )
        {
            // As in the client, disposal is deferred to the runtime's worker thread when called
            // from any other thread.
            if ( DanteAPI.DanteRuntime.IsCurrentThreadEventLoop() )
            {
                base.Dispose( canDisposeManagedResources );
            }
            else
            {
                DanteAPI.DanteRuntime.DestroyConMonClientConfig( this );
            }
        }
    }
}
