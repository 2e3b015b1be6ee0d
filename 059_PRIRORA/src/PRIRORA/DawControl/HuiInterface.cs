using DawControl;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Represents the HUI controller API
    /// </summary>
    public class HuiInterface : IDawControlInterface, System.IDisposable
    {
        /// <summary>
        ///     Construct the HUI controller.
        /// </summary>
        /// <param name="isMaster">Whether to act as a remote or an active controller</param>
        /// <param name="useHandshaking">whether to send handshake messages</param>
        public HuiInterface(bool isMaster, bool useHandshaking)
        {
            // The protocol handler is created before the connection manager. The connection
            // manager is given this interface and may look up the protocol handler through it.
            DawProtocolHandler = new HuiProtocolHandler(this, isMaster);
            DawControlProtocolConnectionManager = new HuiConnectionManager(this)
            {
                ShouldProcessHandshakeMessages = useHandshaking
            };
        }

        #region IDawControlInterface Members

        /// <summary>
        /// Gets or sets the HUI-specific protocol handler object
        /// </summary>
        public DawProtocolHandler  DawProtocolHandler { get; set; }

        /// <summary>
        /// Gets or sets the connection manager
        /// </summary>
        public DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; set; }

        #endregion

        #region Explicit Interface Methods

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dispose of resources
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the connection manager is disposed, and only if it implements IDisposable. The
            // protocol handler is not disposed here.
            if (disposing)
            {
                (DawControlProtocolConnectionManager as System.IDisposable)?.Dispose();
            }
        }

        #endregion
    }
}
