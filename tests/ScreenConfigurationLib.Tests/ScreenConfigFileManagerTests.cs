using System;
using System.Drawing;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.ScreenConfigurationLib;
using Xunit;

namespace ScreenConfigurationLib.Tests
{
    /// <summary>A detected screen matched to its entry in the screen configuration file, as detection does.</summary>
    public class ScreenConfigFileManagerTests
    {
        const string Config = @"<ScreenConfig>
  <Screens>
    <ScreenSettings><Id>Main</Id><Name>Main</Name><DeviceId>DEL4321,DEL1234</DeviceId><Primary>true</Primary>
      <DesiredRotation>Rotate90</DesiredRotation></ScreenSettings>
    <ScreenSettings><Id>External</Id><Name>Side</Name><DeviceId>DEL1234</DeviceId><Primary>false</Primary></ScreenSettings>
    <ScreenSettings><Id>Internal2</Id><Name>Any</Name></ScreenSettings>
  </Screens>
</ScreenConfig>";

        static ScreenSettings Configured(ScreenSettings detected, string xml = Config)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                File.WriteAllText(path, xml);
                return new ScreenConfigFileManager(path).GetConfiguredSettings(detected);
            }
            finally
            {
                File.Delete(path);
            }
        }

        static ScreenSettings Detected(string deviceId, bool primary = false, int width = 1920, int height = 1080)
        {
            return new ScreenSettings { DeviceId = deviceId, Primary = primary, Bounds = new Rectangle(0, 0, width, height) };
        }

        [Fact]
        public void AScreenTakesTheEntryWhoseDeviceIdsHoldItsOwnAndWhosePrimaryMatches()
        {
            var side = Configured(Detected(@"\\?\DISPLAY#DEL1234#5&1a2b"));
            var main = Configured(Detected(@"\\?\DISPLAY#DEL1234#5&1a2b", primary: true));

            Assert.Equal("Side", side.Name);
            Assert.Equal("Main", main.Name);
            Assert.Equal(Win32API.DisplayConfigRotation.Rotate90, main.DesiredRotation);
        }

        [Fact]
        public void AnUnknownScreenTakesAnEntryWithoutDeviceId()
        {
            Assert.Equal("Any", Configured(Detected(@"\\?\DISPLAY#ACR0001#5&3c4d")).Name);
        }

        [Fact]
        public void AScreenWithoutDeviceIdIsInternal2OnlyAt640x480()
        {
            Assert.Equal(ScreenID.Internal2, Configured(Detected("", width: 640, height: 480)).Id);
            Assert.Null(Configured(Detected("")));
        }

        [Fact]
        public void WithoutAReadableFileNoScreenIsConfigured()
        {
            Assert.Null(new ScreenConfigFileManager(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"))
                            .GetConfiguredSettings(Detected("DEL1234")));
            Assert.Null(Configured(Detected("DEL1234"), "<ScreenConfig><Screens>"));
        }
    }
}
