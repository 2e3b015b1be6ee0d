/*
 * Callback-bearing request that adds no data of its own.
 */
namespace DanteFacade.Browsing
{
    
    
    public class RediscoverRequest : RequestWithCallback<DanteFacade.Browsing.RediscoverRequest>
    {
        
        public RediscoverRequest()
        {
        }
    }
}
