using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace TempestUtils.Tests
{
    /// <summary>The ProcessUtil module as the program composes it, its commands typed at the interpreter.</summary>
    public class ProcessUtilTests
    {
        static readonly CmdLevel Root = Interp.Instance.CurrentLevel;

        static ProcessUtilTests()
        {
            // As TempestApp does at start, so that the config folder is known.
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            BootstrapComposition.Run<IServerBootstrapComponent>(new TraceSource("TempestUtils.Tests"));
        }

        static string Type(string line)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(line + "\n"));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            Interp.Instance.CurrentLevel = Root;
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        [Fact]
        public void ShowCommandsListThePropertiesOfBothProcessUtils()
        {
            var tempest = Type("ProcessUtil TempestUtilsShow");
            var utilsLib = Type("ProcessUtil UtilsLibShow");

            Assert.Contains("PretendOnAConsole", tempest);
            Assert.Contains("ConnectToDsp", tempest);
            Assert.Contains("ExecutableDirectory", utilsLib);
        }

        [Fact]
        public void WriteCommandWritesTheSettingsThatReadBackAsTheCurrentOnes()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg");
            try
            {
                Assert.Contains("Successfully wrote global settings to file at " + path, Type("ProcessUtil Write " + path));

                var read = FileSerializableObject<GlobalSettings>.DeserializeViaXmlSerializer(path);
                Assert.Equal(ProcessUtil.PretendOnAConsole, read.PretendOnAConsole);
                Assert.Equal(ProcessUtil.AccessUpdateFiles, read.AccessUpdateFiles);
                Assert.Equal(ProcessUtil.ConnectToDsp, read.ConnectToDsp);
                Assert.Equal(ProcessUtil.DownloadDspCode, read.DownloadDspCode);
                Assert.Equal(ProcessUtil.DisplayFullScreen, read.DisplayFullScreen);
                Assert.Equal(ProcessUtil.EnableScreenMirroring, read.EnableScreenMirroring);
                Assert.Equal(ProcessUtil.ShouldHandleTouchEvents, read.ShouldHandleTouchEvents);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void WriteCommandRefusesABackupPathThatNamesTheStandardFile()
        {
            var standard = Path.Combine(SystemFilePaths.ConfigFileDir, "..", "ConfigFiles", "ProcessUtil.cfg");

            Assert.Contains("equivalent to the standard file path", Type("ProcessUtil Write " + standard));
            Assert.False(File.Exists(standard));
        }

        [Fact]
        public void ConsoleFollowsTheHardwarePlatform()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetHardwarePlatform(HardwarePlatform.TempestMeterBridge);
            Assert.True(ProcessUtil.IsOnAConsole && ProcessUtil.ShowEmbeddedSetupMenus);

            PRIRORA.TalbeVik.ProcessUtil.SetHardwarePlatform(HardwarePlatform.PC);
            Assert.False(ProcessUtil.IsOnAConsole || ProcessUtil.HasEmbeddedNetworkHardware);
        }
    }
}
