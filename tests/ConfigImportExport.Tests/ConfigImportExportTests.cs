using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ConfigImportExport.Tests
{
    /// <summary>Path formats by name and id, and the CSV export of path routing.</summary>
    public class ConfigImportExportTests
    {
        [Fact]
        public void FormatNamesAndIdsConvertBothWays()
        {
            var fiveOne = FormatUtilities.GetFormatId(FormatName.FiveOne);
            Assert.Equal(new FormatId("5.1", 6), fiveOne);
            Assert.Equal(FormatName.FiveOne, FormatUtilities.GetFormatName(new FormatId("5.1", 6)));
            // Same width, other layout: the name tells them apart.
            Assert.Equal(FormatName.SevenOne, FormatUtilities.GetFormatName(new FormatId("7.1", 8)));
            Assert.Equal(FormatName.Invalid, FormatUtilities.GetFormatName(new FormatId("9.1", 10)));
            Assert.Throws<Exception>(() => FormatUtilities.GetFormatName(null));

            Assert.Equal(new[] { "L", "R", "C", "LF", "Ls", "Rs" }, fiveOne.GetSuffixStrings());
            Assert.Equal(new[] { "" }, FormatName.SevenOne.BuildFormatId().GetSuffixStrings());
        }

        [Fact]
        public void MixPathsExportOneCsvRowPerChannelAndNeverOverwrite()
        {
            var path = Path.Combine(Path.GetTempPath(), "ConfigExport" + Guid.NewGuid().ToString("N") + ".csv");
            var stereo = new DualInputPathExportData(AssignerRegularity.MIX_MULTI, 3, "Vox", new[] { "L", "R" });
            stereo.Input1RouteInfo[1].DeviceName = "Stage";
            stereo.Input1RouteInfo[1].PatchInfo = "Mic 2";
            try
            {
                Assert.True(new PathExportCsvFormatter(path, new List<PathExportData> { stereo }).WriteToCsv(false));
                var lines = File.ReadAllLines(path);
                Assert.Equal("Channel,Name,Input A I/O,Input A Input,Input B I/O,Input B Input", lines[0]);
                Assert.Equal(new[] { "3,Vox R,Stage,Mic 2,," }, lines.Skip(2));

                Assert.False(new PathExportCsvFormatter(path, new List<PathExportData> { stereo }).WriteToCsv(false));
                Assert.Equal(3, File.ReadAllLines(path).Length);

                // Only mix paths are exported.
                var other = new DualInputPathExportData(AssignerRegularity.Aux, 1, "Aux", new[] { "M" });
                Assert.False(new PathExportCsvFormatter(path, new List<PathExportData> { other }).WriteToCsv(true));
                Assert.False(new PathExportCsvFormatter(path, new List<PathExportData>()).WriteToCsv(true));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
