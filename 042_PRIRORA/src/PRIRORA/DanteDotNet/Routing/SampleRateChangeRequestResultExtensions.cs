namespace PRIRORA.DanteDotNet.Routing
{
    public static class SampleRateChangeRequestResultExtensions
    {
        /// <summary>
        /// Any result other than Success counts as an error.
        /// </summary>
        public static bool IsError(this SampleRateChangeRequestResult result)
        {
            return result != SampleRateChangeRequestResult.Ok;
        }
    }
}
