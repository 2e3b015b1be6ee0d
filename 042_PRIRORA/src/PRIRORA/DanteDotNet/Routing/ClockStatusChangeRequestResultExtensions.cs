/*
 * Counts every result other than Ok as an error, NoChange and StateUnestablished included.
 */
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{   
    public static class ClockStatusChangeRequestResultExtensions
    {
        public static bool IsError(this ClockStatusChangeRequestResult result)
        {
            return result != ClockStatusChangeRequestResult.Ok;
        }
    }
}
