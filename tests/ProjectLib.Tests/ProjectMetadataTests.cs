using System;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using Xunit;

namespace ProjectLib.Tests
{
    public class ProjectMetadataTests
    {
        [Fact]
        public void LegacyBinderReadsAProjectInfoFileAndRefusesOtherTypes()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ProjectMetadataTests" + Guid.NewGuid().ToString("N"));
            var info = new ProjectInfo(Path.Combine(dir, "Show.zip")) { SystemModel = Model.UDB, Hardware = new PRIRORA.RalneRen.HardwareConfiguration { Model = Model.UDB } };
            info.ProxyClients.Add(new ProxyClientDetails(ComponentType.FrontPanel, "Desk1", "10.0.0.2", "Group1", 1, true));
            info.Clients.Add(new ClientInfo());
            IPerformsFileSystemOperations wrapper = new LegacyProjectMetadataWrapper { Metadata = info };
            wrapper.SaveToFileSystem(dir);

            var read = new LegacyProjectMetadataWrapper();
            ((IPerformsFileSystemOperations)read).LoadFromFileSystem(dir);
            Directory.Delete(dir, true);

            Assert.Equal("Desk1", read.Metadata.ProxyClients[0].MachineName);
            Assert.Equal(Model.UDB, read.Metadata.Hardware.Model);
            Assert.Throws<SerializationException>(() => new LegacyMetadataSerializationBinder().BindToType(typeof(Version).Assembly.FullName, typeof(Version).FullName));
        }
    }
}
