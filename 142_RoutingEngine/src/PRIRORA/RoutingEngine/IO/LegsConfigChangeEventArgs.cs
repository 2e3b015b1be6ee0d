/*
 * Event data for a change in leg configuration. It carries the new leg count and a change style,
 * which defaults to Rebuilt when the caller gives none.
 */
using System;

namespace PRIRORA.RoutingEngine.IO
{
    public class LegsConfigChangeEventArgs : EventArgs
    {
        private readonly int count;
        private readonly LegsConfigChangeStyle changeStyle;

        public LegsConfigChangeEventArgs(int count, LegsConfigChangeStyle changeStyle = LegsConfigChangeStyle.Rebuilt)
        {
            this.count = count;
            this.changeStyle = changeStyle;
        }

        public int Count => count;

        public LegsConfigChangeStyle ChangeStyle => changeStyle;
    }
}
