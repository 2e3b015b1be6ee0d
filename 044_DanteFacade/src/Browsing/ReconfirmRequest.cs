/*
 * Request that carries the Device to reconfirm. Its inherited callback receives this request when
 * the response is processed.
 */
namespace DanteFacade.Browsing
{
    
    
    public class ReconfirmRequest : RequestWithCallback<ReconfirmRequest>
    {
        
        private Device m_browsingDevice;
        
        public ReconfirmRequest(Device browsingDevice)
        {
            this.m_browsingDevice = browsingDevice;
        }
        
        public Device BrowsingDevice
        {
            get
            {
                return this.m_browsingDevice;
            }
        }
    }
}
