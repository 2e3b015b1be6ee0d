namespace MeterDataServices
{
    public class Constants
    {
        /// <summary>
        /// 60000 ms is sixty seconds.
        /// </summary>
        public const int EndpointSubscriptionTimeoutMilliseconds = 60000;
    }
}
