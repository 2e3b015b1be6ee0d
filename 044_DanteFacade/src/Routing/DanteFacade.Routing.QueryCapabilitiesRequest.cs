/*
 * Request type that adds no data of its own to its base class.
 */
namespace DanteFacade.Routing
{
	public class QueryCapabilitiesRequest : RequestWithCallback<QueryCapabilitiesRequest>
	{
	}
}
