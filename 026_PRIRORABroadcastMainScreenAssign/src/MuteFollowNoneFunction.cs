/*
 * Wraps one switch function with the legend "None" whose handler drives its LEDs from the value it
 * last displayed. A press lights the LED when that value is anything but Off. A release puts back
 * On only if that value was exactly On, and Off otherwise.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class MuteFollowNoneFunction
    {
        readonly static string[] captionLegends = new[] { "None" };

        readonly EventSwitchAssignerFunction captionSet;

        public MuteFollowNoneFunction(string funcName, AssignerRegularity regularity, int regular)
        {
            captionSet = new EventSwitchAssignerFunction(funcName, regularity, regular, 0, LedStatus.Off, ResolveTreeNode);
            captionSet.AddLegends(captionLegends);
        }

        private void ResolveTreeNode(EventSwitchAssignerFunction function, SwitchValueEventArgs switchArgs)
        {
            // Nothing is sent when no LED value has been displayed yet, or when the last one was
            // not an LedValueEventArgs, because the cast then gives null.
            var t = (captionSet as AssignableFunction).LastDisplayedValue as LedValueEventArgs;

            if (t != null)
            {
                if (switchArgs.SwitchValue == SwitchEventType.Press && t.LedStatus != LedStatus.Off)
                    (captionSet as AssignableFunction).SendToDisplays(LedValueEventArgs.On);

                if (switchArgs.SwitchValue == SwitchEventType.Released)
                    (captionSet as AssignableFunction).SendToDisplays(t.LedStatus == LedStatus.On
                        ? LedValueEventArgs.On
                        : LedValueEventArgs.Off);
            }
        }
    }
}
