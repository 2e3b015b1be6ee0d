namespace DanteFacade.ConMon
{
    /// <summary>
    /// Factory for identify query messages
    /// </summary>
    public class IdentifyQueryMessageFactory
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public IdentifyQueryMessageFactory()
        {
        }

        public TxMessage BuildMessage(string deviceName)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.IdentifyQuery, "identify query");
        }
    }
}
