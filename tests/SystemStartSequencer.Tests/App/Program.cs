using System;
using System.IO;
using System.Threading;
using PRIRORA.SystemStartSequencerClientLib;

namespace SequencedApp
{
    /// <summary>
    /// Usage: SequencedApp appId (the sequencer adds -ssss). Logs its arguments to appId.log beside it and reports its
    /// start progress to the sequencer through its client; when the sequencer asks it to begin closing it logs "begin close" to appId.log beside it and reports its
    /// close progress, and when told to close it logs "close" and exits.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[0] + ".log");
            File.AppendAllText(log, string.Join(" ", args) + "\n");
            var closed = new ManualResetEvent(false);
            SystemStartSequencerClient.Instance.Load(args[0], false,
                () => { File.AppendAllText(log, "close\n"); closed.Set(); },
                () => { File.AppendAllText(log, "begin close\n"); SystemStartSequencerClient.SendCloseProgressIfStartedBySss(100); });
            SystemStartSequencerClient.SendStartProgressIfStartedBySss(50);
            SystemStartSequencerClient.SendStartProgressIfStartedBySss(100);
            return closed.WaitOne(120000) ? 0 : 1;
        }
    }
}
