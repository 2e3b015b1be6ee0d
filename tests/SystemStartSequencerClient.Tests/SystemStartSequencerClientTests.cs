using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.SystemStartSequencerClientLib;
using Xunit;

namespace SystemStartSequencerClient.Tests
{
    using Client = PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClient;

    /// <summary>A program that no start sequencer started (no "-ssss" argument), as under test.</summary>
    public class SystemStartSequencerClientTests
    {
        static string Type(string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        [Fact]
        public void WithoutTheSequencerStartProgressIsRaisedLocallyAsGivenAndNothingIsSent()
        {
            Assert.False(Client.IsStartedUsingSss);
            var raised = new List<int>();
            Client.Instance.TotalStartProgressChanged += (s, e) => raised.Add(e.StartupPercent);

            Client.SendStartProgressIfStartedBySss(40);
            Client.SendStartProgressIfStartedBySss(20);
            Client.SendCloseProgressIfStartedBySss(50);

            Assert.Equal(new[] { 40, 20 }, raised);
            Assert.Equal(20, Client.Instance.TotalStartupProgressPercent);
            var shown = Type("StartSequencer Show\n");
            Assert.Contains("Last start progress sent 0%", shown);
            Assert.Contains("Last close progress sent 0%", shown);
        }

        [Fact]
        public void RequestsToAnAbsentSequencerFailQuietly()
        {
            Client.Instance.FlagError(new Exception("disk full"));
            Client.Instance.RequestExit();

            Assert.False(Client.Instance.RequestExitAndShutdown());
        }
    }
}
