/*
 * Event data holding a source leg, a destination leg and the nested activity event args. The
 * setters are private, so values are fixed at construction.
 */
using System;

namespace PRIRORA.RoutingEngine.IO
{
    public class LegActivityEventArgs<TActivityEventArgs> : EventArgs where TActivityEventArgs : EventArgs
    {
        private int sourceLeg;
        private int destLeg;
        private TActivityEventArgs activity;

        public LegActivityEventArgs(int sourceLeg, int destLeg, TActivityEventArgs activity)
        {
           Activity = activity;
           DestLeg = destLeg;
           SourceLeg = sourceLeg;
        }

        public int SourceLeg
        {
           get => sourceLeg;
           private set => sourceLeg = value;
        }

        public int DestLeg
        {
           get => destLeg;
           private set => destLeg = value;
        }

        public TActivityEventArgs Activity
        {
           get => activity;
           private set => activity = value;
        }
    }
}
