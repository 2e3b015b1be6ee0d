using System.IO;
using PRIRORA.RalneRen.Platform.SoftwareUpdate;
using global::RalneRen.Platform;
using Xunit;

namespace RalneRen.Platform.Tests
{
    public class SoftwareUpdateTests
    {
        [Fact]
        public void UpdateFileIsRefusedWhileItCannotBeVerified()
        {
            // Verification is on unless a user switches it off; this machine has no verification tool.
            string file = Path.Combine(Path.GetTempPath(), "PRIRORA_TempestBroadcast_Console_v1.2.3.4.exe");
            string version = string.Empty;

            var refused = Assert.Throws<SoftwareUpdateException>(() => SoftwareUpdateExtension.VerifySoftwareUpdateFile(file, ref version));

            Assert.Equal("Could not find file verification tool.", refused.Message);
        }
    }
}
