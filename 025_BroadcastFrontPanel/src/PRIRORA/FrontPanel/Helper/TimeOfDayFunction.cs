using System;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// The "TimeOfDay" function that the status bars' time of day groups (167) show: this machine's time of day, sent
    /// once a second.
    /// </summary>
    public class TimeOfDayFunction
    {
        private readonly TextAssignerFunction timeOfDay;
        private readonly Timer timer;

        public TimeOfDayFunction()
        {
            timeOfDay = new TextAssignerFunction("TimeOfDay", AssignerRegularity.Continuous, 0, 0, new TextValueEventArgs(Now()));
            timer = new Timer(_ => timeOfDay.SendValue(Now()), null, 1000, 1000);
        }

        private static string Now() => DateTime.Now.ToString("HH:mm:ss");
    }
}
