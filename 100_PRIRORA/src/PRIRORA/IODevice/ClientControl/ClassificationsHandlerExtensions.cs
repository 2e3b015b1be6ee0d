/*
 * Flattens handlers into a classification-to-handler map with one entry per declared
 * classification; if two handlers, or one handler twice, declare the same classification,
 * ToDictionary throws ArgumentException.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice.ClientControl
{
    public static class ClassificationsHandlerExtensions
    {
        public static Dictionary< Classification , ClassificationsHandler > ArrangeByHandledClassification(this IEnumerable< ClassificationsHandler > handlers)
        {
            return handlers.SelectMany(handler => handler.HandledClassifications.Select(classification => new { classification, handler }))
                .ToDictionary(pair => pair.classification, pair => pair.handler);
        }
    }
}
