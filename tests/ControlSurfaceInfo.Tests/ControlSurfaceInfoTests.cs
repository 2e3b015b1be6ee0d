using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ControlSurfaceInfo.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>Stands where the device manager's tile information function stands.</summary>
    internal sealed class TileInformation : AssignerFunction
    {
        public TileInformation() : base("Tile Information", AssignerRegularity.Tenth, 0, 0, DisplayAs.Quality) { }

        protected override void Input(ValueEventArgs e) { }
    }

    internal sealed class Tile : TileAssignment
    {
        public readonly List<bool> Assignments = new List<bool>();

        public Tile(int tileId) : base(tileId) { }

        protected override void DoAssignment() => Assignments.Add(InTestMode);
    }

    public class ControlSurfaceInfoTests
    {
        static ControlSurfaceInfoTests() => GC.KeepAlive(TestAssigner.Instance);

        static TileValueEventArgs Tile(int id) => new TileValueEventArgs { TileId = id };

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(10);
            Assert.True(done());
        }

        [Fact]
        public void A_tile_list_configures_each_new_tile_once_and_reports_returning_tiles()
        {
            var returning = new List<ServerLocation>();
            var tileInfo = new TileInfo(returning.Add);
            int configures = 0;
            tileInfo.Configure += (s, e) => configures++;
            var configured = new List<int>();
            tileInfo.RegisterTileAddedCallback(default(TileType), t =>
            {
                configured.Add(t.TileId);
                return t.TileId == 3 ? null : new Tile(t.TileId);
            });
            var function = new TileInformation();
            tileInfo.MonitorControlSurfaceTiles();

            function.SendToDisplays(new TileListValueEventArgs { TileList = new List<TileValueEventArgs> { Tile(1), Tile(3) } });
            WaitFor(() => configured.Count == 2);
            function.SendToDisplays(new TileListValueEventArgs { TileList = new List<TileValueEventArgs> { Tile(1), Tile(2), Tile(3) } });
            WaitFor(() => configured.Count == 4);

            Assert.Equal(new[] { 1, 3, 2, 3 }, configured);
            Assert.Equal(1, configures);
            WaitFor(() => returning.Count == 1);
            Assert.Equal(ServerLocation.LocationManager, returning[0]);
        }

        [Fact]
        public void Test_mode_commands_reassign_each_tile_only_when_it_goes_into_or_out_of_test_mode()
        {
            PRIRORA.UtilsLib.Singleton<TileTestMode>.Instance.Init();
            var tile = new Tile(7);

            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader("TileConfig TEST Test\nTileConfig TEST Soak\nTileConfig TEST Off\n"));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }

            Assert.Equal(new[] { true, false }, tile.Assignments);
        }
    }
}
