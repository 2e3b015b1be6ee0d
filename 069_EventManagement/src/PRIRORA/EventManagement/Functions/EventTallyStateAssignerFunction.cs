/*
 * Read-only LED assigner function whose constructor forwards its settings to the base and starts
 * the LED at Off.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EventManagement.Functions
{
    public class EventTallyStateAssignerFunction : ReadonlyLedAssignerFunction
    {
        public EventTallyStateAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, LedValueEventArgs.Off)
        {
        }
    }
}
