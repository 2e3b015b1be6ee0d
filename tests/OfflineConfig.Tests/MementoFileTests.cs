using System;
using System.IO;
using System.Linq;
using PRIRORA.OfflineConfig.Browser;
using PRIRORA.OfflineConfig.Network.Data;
using PRIRORA.Severity;
using Xunit;

namespace OfflineConfig.Tests
{
    /// <summary>How the offline configuration browser saves client data to files and loads it back.</summary>
    public class MementoFileTests
    {
        [Fact]
        public void DataIsSavedToNewFilesOnlyAndLoadedBackWhole()
        {
            var dir = Path.Combine(Path.GetTempPath(), "OfflineConfigTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var utils = new MementoUtils(new SeverityTraceSource("MementoFileTests"));
                var paths = new[] { Path.Combine(dir, "show1.iodb"), Path.Combine(dir, "show1.tilecfg") };
                var mementos = new[] { new Memento(new byte[] { 1, 2, 3 }), new Memento(new byte[] { 4 }) };

                Assert.True(utils.MementosAreValid(mementos));
                Assert.False(utils.MementosAreValid(new[] { new Memento(new byte[0]) }));
                Assert.False(utils.FilePathsValidForReading(paths));
                Assert.True(utils.FilePathsValidForWriting(paths));
                Assert.Throws<InvalidOperationException>(() => utils.WriteMementosToFiles(mementos, paths.Take(1)));
                Assert.False(File.Exists(paths[0]));

                utils.WriteMementosToFiles(mementos, paths);

                Assert.True(utils.FilePathsValidForReading(paths));
                Assert.False(utils.FilePathsValidForWriting(paths));
                Assert.Equal(mementos.Select(m => m.DataBytes), utils.ReadMementosFromFiles(paths).Select(m => m.DataBytes));
                Assert.Throws<InvalidOperationException>(() => utils.WriteMementosToFiles(mementos.Take(1), paths.Take(1)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
