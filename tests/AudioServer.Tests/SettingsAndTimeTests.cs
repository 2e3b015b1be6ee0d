using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.Settings;
using PRIRORA.AudioServer.SystemTime;
using PRIRORA.AudioServer.TimecodeLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;
using Xunit;

namespace AudioServer.Tests
{
    /// <summary>
    /// The server's settings, system time and timecode functions, made once as the server's steps make them (each
    /// function can stand once in the assigner), and the console storage loaded as its "CSGS/USGS Load" step does.
    /// </summary>
    internal static class SettingsServer
    {
        public static readonly string StorageFile;
        private static int s_controls;

        static SettingsServer()
        {
            DspTestAssigner.Ensure();
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.TempestBroadcast);
            Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            StorageFile = Path.Combine(SystemFilePaths.ConfigFileDir, PRIRORA.UtilsLib.ProcessUtil.ExecutableName + "ConsoleStorage.cfg");
            File.Delete(StorageFile);

            TimecodeSetup.Init();
            Singleton<BrightnessSettingManager>.Instance.Init();
            Singleton<LayerBankSettingManager>.Instance.Init();
            TimecodeSetup.LateInit();
            SystemTimeManager.MakeAssignerFunctions();
            ConsoleStorageGenericStorage.LoadValuesFromFile();
        }

        /// <summary>A client's control on the function, holding what the function last showed it.</summary>
        public static Reader Read(string function, AssignerRegularity regularity, int regular = 0, int index = 0)
        {
            return new Reader("Test.Settings." + Interlocked.Increment(ref s_controls), new FunctionId(function, regularity, regular, index));
        }

        /// <summary>
        /// Whether the console storage's file comes to hold the value for the function (the text of its value's member),
        /// within 20 seconds (it saves 5 seconds after the last change).
        /// </summary>
        public static bool Keeps(FunctionId function, string member, string value)
        {
            string signature = function.SignatureString();
            DateTime end = DateTime.UtcNow.AddSeconds(20);
            do
            {
                try
                {
                    XElement entry = XDocument.Load(StorageFile).Root.Elements().FirstOrDefault(e => e.Elements().Any(k => k.Name.LocalName == "NameKey" && k.Value == signature));
                    if (entry?.Descendants().FirstOrDefault(e => e.Name.LocalName == member)?.Value == value)
                        return true;
                }
                catch (Exception e) when (e is IOException || e is System.Xml.XmlException)
                {
                    // Not written yet, or being written.
                }
                Thread.Sleep(200);
            } while (DateTime.UtcNow < end);
            return false;
        }
    }

    internal sealed class Reader : EventAssignerControl
    {
        public Reader(string name, FunctionId function) : base(name)
        {
            DisplayChanged += (sender, e) => Value = e;
            DspTestAssigner.Ensure().AssignById(this, function, AssignerFunctionLocation.Local);
        }

        public ValueEventArgs Value { get; private set; }
    }

    /// <summary>A timecode port, as the sync card's (169) stands in the timecode port manager.</summary>
    internal sealed class TestTimecodePort : ITimecodePort
    {
        public TestTimecodePort()
        {
            TimecodePortUid = Singleton<TimecodePortManager>.Instance.RequestNewPortUid();
        }

        public int TimecodePortUid { get; }
        public string TimecodePortName => "Test port";
        public CFrameRate CurrentFrameRate { get; private set; } = CFrameRate.DefaultFrameRate;
        public CFrameRate RequestedFrameRate { get; private set; }
        public bool LastTimecodeWasMmcLocate => false;
        public TimecodeSourceNames ValidSources => TimecodeSourceNames.Midi;
        public TimecodeSourceNames CurrentSource { get; set; } = TimecodeSourceNames.Midi;

        public event EventHandler<TimecodeInputEventArgs> NewTimecodeValueArrived;
        public event EventHandler<TimecodeValueEventArgs> NewTimecodeValueWithFrameRateArrived;
        public event EventHandler<CFrameRate> FrameRateChanged;
        public event EventHandler<TimecodeSourceValueEventArgs> TimecodeSourceChanged { add { } remove { } }
        public event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged { add { } remove { } }

        public eFrameRate FrameRatesAvailableInCurrentSource() => CurrentFrameRate.ToEnum();

        public bool TrySetFrameRate(CFrameRate frameRate)
        {
            RequestedFrameRate = frameRate;
            return true;
        }

        public void Receive(Timecode timecode)
        {
            if (!timecode.FrameRate.Equals(CurrentFrameRate))
            {
                CurrentFrameRate = timecode.FrameRate;
                FrameRateChanged?.Invoke(this, CurrentFrameRate);
            }
            NewTimecodeValueArrived?.Invoke(this, new TimecodeInputEventArgs(timecode));
            NewTimecodeValueWithFrameRateArrived?.Invoke(this, new TimecodeValueEventArgs(timecode));
        }
    }

    /// <summary>The settings a client changes through the server's functions, its system time and its timecode.</summary>
    public class SettingsAndTimeTests
    {
        [Fact]
        public void TheNtpSettingsSentToTheirFunctionsReachTheManagerAndAreKeptAndTheMasterSystemTimeIsNow()
        {
            SettingsServer.Read("NtpIpAddress", AssignerRegularity.ControlStatic).Send(new TextValueEventArgs("127.0.0.1"));
            SettingsServer.Read("NtpSyncToggle", AssignerRegularity.ControlStatic).Send(SwitchValueEventArgs.Press);

            Assert.Equal("127.0.0.1", SystemTimeManager.TheInstance.NtpServerIpAddress);
            Assert.True(SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled);
            Assert.Equal("127.0.0.1", SettingsServer.Read("NtpIpAddress", AssignerRegularity.ControlStatic).Value.ToDisplayString());
            Assert.True(SettingsServer.Keeps(new FunctionId("NtpIpAddress", AssignerRegularity.ControlStatic), "TxtValue", "127.0.0.1"));
            Assert.True(SettingsServer.Keeps(new FunctionId("NtpSyncToggle", AssignerRegularity.ControlStatic), "BoolValue", "true"));

            // The 020 command's way ("ToggleNtpSynchStatus") turns it off again.
            SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled = !SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled;
            Assert.Equal(LedStatus.Off, (SettingsServer.Read("NtpSyncToggle", AssignerRegularity.ControlStatic).Value as LedValueEventArgs)?.LedStatus);

            // What the front panel sets its clock to.
            var masterTime = SettingsServer.Read("MasterSystemTime", AssignerRegularity.Master).Value as DateTimeEventArgs;
            Assert.NotNull(masterTime);
            Assert.InRange(DateTime.Now - masterTime.CurrentTime, TimeSpan.Zero, TimeSpan.FromMinutes(1.5));
        }

        [Fact]
        public void TheTimecodeOfTheCurrentPortReachesItsReadersAndARequestedRateGoesToThePort()
        {
            var readers = new[] { AssignerRegularity.Monitoring, AssignerRegularity.FunctionInput, AssignerRegularity.Fixed }
                .Select(regularity => SettingsServer.Read("CurrentTimecode", regularity)).ToArray();
            var valid = SettingsServer.Read("ValidTimecodeReceived", AssignerRegularity.Monitoring);
            var port = new TestTimecodePort();
            Singleton<TimecodePortManager>.Instance.Add(port, true);

            port.Receive(new Timecode(new CFrameRate(eFrameRate.e30DFFPS), 1, 2, 3, 4));

            // As 190's timecode control reads it.
            foreach (Reader reader in readers)
            {
                var timecode = ((TimecodeValueEventArgs)reader.Value).Timecode;
                Assert.Equal("01:02:03:04", new TimeFromTimecode(timecode.FrameRate, timecode).ToString());
            }
            Assert.Equal(LedStatus.On, (valid.Value as LedValueEventArgs)?.LedStatus);
            // As 160's settings viewer reads the received rate.
            var receivedRate = new FrameRateSettingViewer(new NetworkFunctionId("ReceivedFrameRate", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.ConsoleAssigner));
            Assert.Equal(eFrameRate.e30DFFPS, receivedRate.GetValue());

            // The clocking page asks for 25 fps: the port is asked, and until it runs at that rate the rates differ.
            SettingsServer.Read("FrameRate", AssignerRegularity.SessionInfo).Send(new EnumValueEventArgs<eFrameRate>(eFrameRate.e25FPS));
            Assert.Equal(new CFrameRate(25), port.RequestedFrameRate);
            var differ = SettingsServer.Read("ActualAndRequestedFrameRatesDiffer", AssignerRegularity.Monitoring);
            Assert.Equal(LedStatus.On, (differ.Value as LedValueEventArgs)?.LedStatus);
            port.Receive(new Timecode(new CFrameRate(25), 1, 2, 3, 5));
            Assert.Equal(LedStatus.Off, (differ.Value as LedValueEventArgs)?.LedStatus);
        }

        [Fact]
        public void ABrightnessSentToItsFunctionIsShownToItsPanelsAndKept()
        {
            SettingsServer.Read("SurfaceBrightness", AssignerRegularity.Global).Send(new RealValueEventArgs(40));

            Assert.Equal(40, (SettingsServer.Read("SurfaceBrightness", AssignerRegularity.Global).Value as RealValueEventArgs)?.RealValue);
            Assert.Equal(100, (SettingsServer.Read("ScreenBrightness", AssignerRegularity.Global).Value as RealValueEventArgs)?.RealValue);
            Assert.True(SettingsServer.Keeps(new FunctionId("SurfaceBrightness"), "RealValue", "40"));
        }

        [Fact]
        public void ALayerAndBankCalledOnABayIsKeptForThatConnectionOnly()
        {
            // Bay 2 of the first remote connection (092 looks it up 1000 above the connection index).
            SettingsServer.Read(LayerBankSettingManager.FunctionName, AssignerRegularity.AllTiles, 2, 1001).Send(new LayerBankEventArgs("Layer2", 3));

            var remote = SettingsServer.Read(LayerBankSettingManager.FunctionName, AssignerRegularity.AllTiles, 2, 1001).Value as LayerBankEventArgs;
            Assert.Equal(("Layer2", 3), (remote?.LayerId, remote?.BankIndex ?? 0));
            Assert.Null((SettingsServer.Read(LayerBankSettingManager.FunctionName, AssignerRegularity.AllTiles, 2, 1).Value as LayerBankEventArgs)?.LayerId);
            Assert.True(SettingsServer.Keeps(new FunctionId(LayerBankSettingManager.FunctionName, AssignerRegularity.AllTiles, 2, 1001), "LayerId", "Layer2"));
        }
    }
}
