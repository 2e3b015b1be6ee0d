/*
 * Callback-bearing request that adds no data of its own.
 */
namespace DanteFacade.Browsing
{
    
    
    public class RestartRequest : RequestWithCallback<DanteFacade.Browsing.RestartRequest>
    {
        public RestartRequest()
        {
        }
    }
}
