using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.Broadcast;
using USBTiles.Broadcast;
using Xunit;

namespace USBTiles.Broadcast.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    public class BroadcastTilesTests
    {
        static readonly BroadcastTileManager Manager;
        static readonly Tcr300StudioMonitorTile StudioMonitorTile;

        static BroadcastTilesTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.SystemFilePaths.SetProductFileStructure(PRIRORA.TalbeVik.SystemFilePaths.ProductFileStructure.TempestBroadcast);
            // As RalneRenInit makes it at start, before any tile.
            new PRIRORA.RalneRen.Platform.SettingsViewer.SystemSettingsViewer();
            Manager = new BroadcastTileManager(false);
            // Tile 0x6801: a TCR300 studio monitor tile, column 1, as the manager makes it for that ID.
            StudioMonitorTile = new Tcr300StudioMonitorTile(0x6801, Manager);
        }

        static bool AnyLit(TileBitmap bitmap, int x, int y, int width, int height) =>
            Enumerable.Range(x, width).Any(px => Enumerable.Range(y, height).Any(py => bitmap.IsPixelOn(px, py)));

        [Fact]
        public void A_monitor_level_draws_its_bargraph_and_legend_on_the_tiles_display()
        {
            var display = ((ITileElementLookup)StudioMonitorTile).EditActivity(4);
            var control = new BroadcastSharedMonitorOledBitmapDisplayControl("Test.Monitor.Display", AssignerRegularity.Regular, 0, 0, display);
            IDisplaysLegendOrValue main = control.MainLegend;
            var prepare = new RealPrepareEventArgs { TravelMin = -20, TravelMax = 10, ScaledMin = -20, ScaledMax = 10, OutputValid = OutputValidity.Good, Legends = new[] { "PFL" } };
            var generator = new ValueDisplayStringGenerator(control);
            main.DisplayPrepareData(prepare);

            main.DisplayValue(generator, new RealValueEventArgs(10), prepare, false);
            var bitmap = display.Bitmap;
            // The main bar (x 2 to 93, rows 29 to 34) is lit from the zero mark to the top of its travel, and the
            // legend is drawn below it; the divider stays on rows 24 and 25.
            Assert.True(bitmap.IsPixelOn(2 + 88, 31));
            Assert.False(bitmap.IsPixelOn(2 + 3, 31));
            Assert.True(AnyLit(bitmap, 0, 38, 94, 26));
            Assert.True(bitmap.IsPixelOn(50, 24));

            main.DisplayValue(generator, new RealValueEventArgs(-20), prepare, false);
            Assert.True(bitmap.IsPixelOn(2 + 3, 31));
            Assert.False(bitmap.IsPixelOn(2 + 88, 31));
        }

        [Fact]
        public void A_tile_id_gives_its_type_row_and_column()
        {
            // Type in bits 8 to 23, row in bits 4 and 5, column in bits 0 to 3.
            Assert.Equal(0x8868, BroadcastTileManager.TileIdToTileTypeId(0x886812));
            Assert.Equal(TileType.Ts300Fader, BroadcastTileManager.TileIdToTileType(0x886812));
            Assert.Equal(1, BroadcastTileManager.RowFromTileId(0x886812));
            Assert.Equal(2, BroadcastTileManager.ColumnFromTileId(0x886812));
            Assert.Equal(TileType.ChannelStrip, BroadcastTileManager.TileIdToTileType(0x2004));
            Assert.True(BroadcastTileManager.TileIdToTileType(0x2004).IsChannelTileType());
            Assert.Equal(TileType.Unknown, BroadcastTileManager.TileIdToTileType(0x9904));
        }

        [Fact]
        public void The_gate_led_turns_red_rose_and_green_with_the_gate_level()
        {
            var led = ((ITileElementLookup)StudioMonitorTile).DisposeWindow(40);
            var drawmer = new GateLedMeterDriver(led, GateLedMeterDriver.Style.Drawmer);
            drawmer.SendLevel(-70);
            Assert.Equal(LedColourType.Red, led.MainColour);
            drawmer.SendLevel(-40);
            Assert.Equal(LedColourType.Pink, led.MainColour);
            drawmer.SendLevel(-10);
            Assert.Equal(LedColourType.Green, led.MainColour);

            // The C-series style splits at about 3 and 10.8, a level on a threshold taking the outer colour.
            var cSeries = new GateLedMeterDriver(led, GateLedMeterDriver.Style.CSeries);
            cSeries.SendLevel(10.0 * Math.Log10(2.0));
            Assert.Equal(LedColourType.Red, led.MainColour);
            cSeries.SendLevel(6);
            Assert.Equal(LedColourType.Pink, led.MainColour);
            cSeries.SendLevel(11);
            Assert.Equal(LedColourType.Green, led.MainColour);
        }

        [Fact]
        public void An_oled_gamma_steps_within_1_to_255_and_resets_to_200()
        {
            var gamma = ((ITileElementLookup)StudioMonitorTile).EditActivity(0);
            gamma.AttachDatabase(100);
            Assert.Equal(255, gamma.GenerateActivity());
            gamma.AttachDatabase(-1000);
            Assert.Equal(1, gamma.GenerateActivity());
            gamma.NavigateBuilder();
            Assert.Equal(200, gamma.GenerateActivity());
            Assert.Equal(200, StudioMonitorTile.RequestSoftwareVersion(0));
            Assert.Equal(-1, StudioMonitorTile.RequestSoftwareVersion(12));
        }
    }
}
