using System.IO;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using Xunit;

namespace PRIRORA.PatchRouting.Tests
{
    [Collection("Patch")]
    public class PatchFileTests
    {
        private readonly PatchFixture fixture;

        public PatchFileTests(PatchFixture fixture)
        {
            this.fixture = fixture;
        }

        private static Address SourceRoutedTo(Address destination) =>
            RouteDatabase.Instance.GetRoutesToOrFrom(destination).SingleOrDefault()?.Source.Address;

        private static string Export()
        {
            var file = System.IO.Path.GetTempFileName();
            PatchFixture.Type("PatchRouting EXPort \"" + file + "\"");
            return file;
        }

        /// <summary>The status and trace lines an IMPort of the given file lines prints.</summary>
        private static string Import(params string[] lines)
        {
            var file = System.IO.Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            return PatchFixture.Type("PatchRouting IMPort \"" + file + "\"");
        }

        // The input patch is exported to CSV and, once unpatched, imported back: the same MADI
        // channel is routed to the same console channel again.
        [Fact]
        public void ExportedPatchImportsBackToTheSameRoutes()
        {
            var source = fixture.Port.DevicesHost.InputDomains[4];
            var channel = fixture.Channels[1];
            var server = fixture.Router.RoutingServer;
            server.MakeRoutes(new AddressedRoutesSpecifier(source.Address, channel.Address)
            {
                Behaviour = new RoutingBehaviour(FailurePolicy.PersistData, ReplaceMode.None),
            });
            var file = Export();
            server.UnmakeRoutes(source.Address, channel.Address, "test");
            Assert.Null(SourceRoutedTo(channel.Address));

            PatchFixture.Type("PatchRouting IMPort \"" + file + "\"");

            Assert.Equal(source.Address, SourceRoutedTo(channel.Address));
        }

        // The file opens with the information block (its data version first), a blank row, then
        // the patch data under its column header: one row per console channel's Input A leg, by
        // channel number.
        [Fact]
        public void ExportWritesTheInformationBlockThenARowPerChannel()
        {
            var lines = File.ReadAllLines(Export());

            Assert.Equal(new[] { "[Information]", "DataVersion=V1.0" }, lines.Take(2));
            var data = System.Array.IndexOf(lines, "[PatchData]");
            Assert.Equal("", lines[data - 1]);
            Assert.Equal("Ch #,Ch Leg,Ch Name,Input A Device,Input A Route,Device Type", lines[data + 1]);
            Assert.Equal(new[] { "1", "2" }, lines.Skip(data + 2).Select(line => line.Split(',')[0]));
        }

        // A file without an information block, of another data version, or without patch data is
        // refused before any channel is looked at.
        [Fact]
        public void ImportRefusesAFileItCannotRead()
        {
            var data = new[] { "[PatchData]", "Ch #,Ch Leg,Ch Name,Input A Device,Input A Route,Device Type", "9,,,1,MADI 1,MADI" };

            var noInformation = Import(data);
            var otherVersion = Import(new[] { "[Information]", "DataVersion=V2.0", "" }.Concat(data).ToArray());
            var noData = Import("[Information]", "DataVersion=V1.0");

            Assert.Contains("Unable to retrieve Patch File Information block.", noInformation);
            Assert.Contains("Patch File Version Unsupported.", otherVersion);
            Assert.Contains("Unable to retrieve Patch Data File Version.", noData);
            Assert.All(new[] { noInformation, otherVersion, noData }, output => Assert.DoesNotContain("Channel 9", output));
        }

        // The reader pads every row to the widest one: a row wider than the six columns makes
        // every row of the file (its headers too) the wrong width, so each is reported and none
        // reaches a channel; rows that are only short are padded and read, and a repeated header
        // row is skipped.
        [Fact]
        public void ImportDropsRowsOfTheWrongWidth()
        {
            var header = "Ch #,Ch Leg,Ch Name,Input A Device,Input A Route,Device Type";
            var start = new[] { "[Information]", "DataVersion=V1.0", "", "[PatchData]", header };

            var tooWide = Import(start.Concat(new[] { "8,,,1,MADI 1,MADI,extra", "9,,,1,MADI 1,MADI" }).ToArray());
            var shortRows = Import(start.Concat(new[] { "9,,,1,MADI 1,MADI", header, "8" }).ToArray());

            Assert.Contains("Row Data not valid (\"8,,,1,MADI 1,MADI,extra\")", tooWide);
            Assert.Contains("Row Data not valid (\"9,,,1,MADI 1,MADI,\")", tooWide);
            Assert.DoesNotContain("Channel", tooWide);
            Assert.DoesNotContain("Row Data not valid", shortRows);
            Assert.Contains("Channel 9 patch not imported: channel not configured", shortRows);
            Assert.Contains("Channel 8 patch not imported: channel not configured", shortRows);
        }
    }
}
