namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates routing_ready_query messages.
    /// </summary>
    public class RoutingReadyQueryMessageFactory
    {
    }
}
