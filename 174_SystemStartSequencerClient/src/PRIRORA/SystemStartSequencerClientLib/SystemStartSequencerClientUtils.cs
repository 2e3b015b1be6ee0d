using System;

namespace PRIRORA.SystemStartSequencerClientLib
{
    /// <summary>
    /// The instance number of an app that the system start sequencer runs more than once (the channel views 1 and 2,
    /// 022; their static groups, 088): the first whole-number argument on the app's command line, 1 when there is none.
    /// </summary>
    public static class SystemStartSequencerClientUtils
    {
        public static int GetAppInstanceNumAsInt()
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {
                if (int.TryParse(args[i], out int num) && num > 0)
                {
                    return num;
                }
            }

            return 1;
        }

        public static string GetAppInstanceNumAsString()
        {
            return GetAppInstanceNumAsInt().ToString();
        }
    }
}
