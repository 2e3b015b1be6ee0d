using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.TileBitmapDisplayFonts;
using Xunit;
using Tile = PRIRORA.USBTiles.Tile;

namespace USBTiles.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>A tile of this test's layout; it has no connection, as FakeATile makes it.</summary>
    internal sealed class TestTile : Tile
    {
        public TestTile(int tileId, TileManager manager) : base(tileId, TileType.Control, manager) { }

        public bool Locked => IsLocked;

        protected override uint GetHardwareVersion(PriroraDeviceProtocol priroraDeviceConnection) => 0;
        protected override bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode) => false;
        public override string FirmwareUpdateName => "Test";
        public override void Resend() { }
        public override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage) { }
        protected override string GetTileFirmwareFilename(byte moduleIndex) => "none.bin";
        protected override uint ToVersionNumber(string versionString) => 0;
        protected override SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol priroraDeviceConnection) => new SortedDictionary<byte, uint>();
    }

    /// <summary>The surface's layout: tile ids 0x0100 to 0x01FF; the hardware config files it is asked for are kept.</summary>
    internal sealed class TestTileManager : TileManager
    {
        public readonly List<List<int>> GeneratedConfigs = new List<List<int>>();

        public TestTileManager() : base(50.0, false) { }

        public int TileCount => NumDevices();
        public TestTile TileById(int id) => (TestTile)GetTileByTileId(id);

        protected override void GenerateHardwareConfigFile(IEnumerable<int> tileIds)
        {
            lock (GeneratedConfigs) GeneratedConfigs.Add(tileIds.ToList());
        }

        protected override Tile CreateTileFromTileId(int tileId) => tileId >= 0x0100 && tileId <= 0x01FF ? new TestTile(tileId, this) : null;

        protected override void RegisterForDevices() { }
    }

    internal sealed class TestFunction : AssignerFunction
    {
        public TestFunction(string name, AssignerRegularity regularity) : base(name, regularity, 0, 0, DisplayAs.Switch) { }

        protected override void Input(ValueEventArgs e) { }
    }

    /// <summary>A display control that lets the test ask which caption it would fit.</summary>
    internal sealed class CaptionControl : TileBitmapDisplayControl
    {
        public CaptionControl(TileBitmapDisplay display) : base("Caption", AssignerRegularity.Global, 0, 0, display) { }

        public string Fit(List<string> captions, int width) => FindStringToFit(captions, 0, 0, width, 16, FontList.Medium, false);
    }

    internal sealed class TestDisplay : TileBitmapDisplay
    {
        public TestDisplay(PriroraDevice tile) : base(tile, 0, 128, 64) { }
    }

    /// <summary>Records what a menu display is asked to show.</summary>
    internal sealed class MenuRecorder : IMenuTileBitmapDisplayControl
    {
        public readonly List<string> Shown = new List<string>();

        public void DisplayButtonLabel(FPButtonLabelAssignerControl.Location location, ValueEventArgs args) => Shown.Add($"{location}:{(args as TextValueEventArgs)?.TxtValue}");
        public void DisplayFPLabel(ValueEventArgs args) => Shown.Add($"fp:{(args as TextValueEventArgs)?.TxtValue}");
        public void DisplayPrepareData(PrepareEventArgs args) => Shown.Add($"legend:{args.Legends?.FirstOrDefault()}");
        public void DisplayValue(ValueDisplayStringGenerator generator, ValueEventArgs args, PrepareEventArgs prepare, bool moved) => Shown.Add("value");
    }

    public class USBTilesTests
    {
        static readonly TestTileManager Manager;

        static USBTilesTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.SystemFilePaths.SetProductFileStructure(PRIRORA.TalbeVik.SystemFilePaths.ProductFileStructure.TempestBroadcast);
            Manager = new TestTileManager();
            Manager.Initialise();
        }

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(10);
            Assert.True(done());
        }

        /// <summary>Types lines at the tile manager's terminal, as a batch of commands.</summary>
        static void Type(params string[] lines)
        {
            var batch = Path.GetTempFileName();
            File.WriteAllLines(batch, lines);
            Console.SetIn(new StringReader(string.Empty));
            Interp.Instance.CmdInterpLoop(new[] { "-batch", batch }, "-batch");
            File.Delete(batch);
        }

        [Fact]
        public void The_surface_lock_locks_and_unlocks_the_tiles_functions()
        {
            Type("TILES FakeATile 0x0142");
            var tile = Manager.TileById(0x0142);
            var lockMode = new TestFunction("TileSurfaceLockMode", AssignerRegularity.Static);
            new SurfaceLockTilesManager();

            lockMode.SendToDisplays(BoolValueEventArgs.True);
            WaitFor(() => tile.Locked);

            // Anything but a boolean leaves the lock as it is.
            lockMode.SendToDisplays(new IntValueEventArgs(0));
            Thread.Sleep(100);
            Assert.True(tile.Locked);

            lockMode.SendToDisplays(BoolValueEventArgs.False);
            WaitFor(() => !tile.Locked);
        }

        [Fact]
        public void A_fake_tile_is_refused_for_an_id_already_present_or_outside_the_layout()
        {
            Type("TILES FakeATile 0x0150");
            var count = Manager.TileCount;

            Type("TILES FakeATile 0x0150", "TILES FakeATile 0x0900", "TILES FakeATile 150");
            Assert.Equal(count, Manager.TileCount);

            Type("TILES FakeATile 0x0151");
            Assert.Equal(count + 1, Manager.TileCount);
        }

        [Fact]
        public void With_no_tiles_found_the_hardware_config_is_built_once_at_start_then_again_on_each_rebuild_click()
        {
            var rebuild = new EventAssignerControl("Rebuild", AssignerRegularity.Event, 0, 0);
            TestAssigner.Instance.AssignByName(rebuild, "GenerateHardwareConfigFile", AssignerRegularity.Event, 0, 0, AssignerFunctionLocation.Local);

            // A start-up build is already due (no hardware config was loaded), so a click adds none.
            rebuild.Send(SwitchValueEventArgs.Press);
            Thread.Sleep(100);
            Assert.Empty(Manager.GeneratedConfigs);

            // No detector is registered, so nothing is waited for: the layout is built from no tiles.
            Manager.WaitForTilesToBeFound();
            Assert.Single(Manager.GeneratedConfigs);
            Assert.Empty(Manager.GeneratedConfigs[0]);

            // Fake tiles have no connection, so a rebuild leaves them out; only a press (a click) rebuilds.
            rebuild.Send(SwitchValueEventArgs.Release);
            rebuild.Send(SwitchValueEventArgs.Press);
            WaitFor(() => Manager.GeneratedConfigs.Count == 2);
            Thread.Sleep(100);
            Assert.Equal(2, Manager.GeneratedConfigs.Count);
            Assert.Empty(Manager.GeneratedConfigs[1]);
        }

        [Fact]
        public void The_longest_caption_that_fits_is_chosen_and_the_last_one_left_is_taken_cut()
        {
            Type("TILES FakeATile 0x0160");
            using (var display = new TestDisplay(Manager.TileById(0x0160)))
            {
                var control = new CaptionControl(display);

                // 5 pixel glyphs, 1 pixel apart: "Gain" takes 23 pixels, "Input Gain" 57 (a space is 3).
                Assert.Equal("Gain", control.Fit(new List<string> { "Gain", "Input Gain" }, 30));
                Assert.Equal("Input Gain", control.Fit(new List<string> { "Gain", "Input Gain" }, 60));
                Assert.Equal("Input", control.Fit(new List<string> { "Input" }, 10));
                Assert.Null(control.Fit(new List<string>(), 10));
            }
        }

        [Fact]
        public void A_bitmap_draws_text_in_the_largest_named_font_that_fits_and_refuses_text_too_wide()
        {
            using (var bitmap = new TileBitmap(128, 64))
            {
                // Medium is 7 rows high; in 6 rows only Small (5 rows) fits.
                Assert.True(bitmap.DrawString("AB", 0, 0, 128, 6, FontList.Small | FontList.Medium, false, StringAlignment.Near, StringAlignment.Near));
                Assert.False(bitmap.IsPixelOn(0, 5));
                Assert.True(bitmap.DrawString("AB", 0, 0, 128, 8, FontList.Small | FontList.Medium, false, StringAlignment.Near, StringAlignment.Near));
                Assert.True(bitmap.IsPixelOn(0, 5));

                Assert.False(bitmap.DrawString("WIDE TEXT", 0, 20, 20, 8, FontList.Medium, false, StringAlignment.Near, StringAlignment.Near));
                Assert.True(bitmap.DrawString("WIDE TEXT", 0, 20, 20, 8, FontList.Medium, false, StringAlignment.Near, StringAlignment.Near, true));

                // Reversed text lights the area around the letters; the page buffer keeps a lit pixel as a set bit.
                bitmap.DrawString(null, 0, 40, 8, 8, FontList.Medium, false, StringAlignment.Near, StringAlignment.Near, true, reverseImage: true);
                var lcd = TileBitmap.RenderColourBitmapDataToLcdBuffer(bitmap.CopyToSystemMemory());
                Assert.Equal(128 * 8, lcd.Length);
                Assert.Equal(0xFF, lcd[5 * 128 + 3]);
            }
        }

        [Fact]
        public void Strips_sharing_a_menu_display_give_it_to_the_strip_with_content_or_the_one_moved()
        {
            var menu = new MenuRecorder();
            var wrapper = new MultiStripMenuTileBitmapDisplayControlWrapper(2, menu);
            var strip0 = wrapper.GetStripWrapperControl(0);
            var strip1 = wrapper.GetStripWrapperControl(1);

            // An inactive strip that gets a label takes the display, and its stored values are replayed.
            strip1.DisplayFPLabel(new TextValueEventArgs("Eq"));
            Assert.Equal(new[] { "TopLeft:", "BottomLeft:", "BottomRight:", "fp:Eq", "legend:" }, menu.Shown);

            // A legend outranks a label.
            menu.Shown.Clear();
            strip0.DisplayPrepareData(new PrepareEventArgs { Legends = new[] { "Gain" } });
            Assert.Equal(new[] { "TopLeft:", "BottomLeft:", "BottomRight:", "fp:", "legend:Gain" }, menu.Shown);

            // A strip whose control moves takes it whatever it shows; its value passes on.
            menu.Shown.Clear();
            strip1.DisplayValue(null, new IntValueEventArgs(1), null, true);
            Assert.Equal(new[] { "TopLeft:", "BottomLeft:", "BottomRight:", "fp:Eq", "legend:", "value" }, menu.Shown);

            // Out of range strips reach the display itself.
            Assert.Same(menu, wrapper.GetStripWrapperControl(2));
        }
    }
}
