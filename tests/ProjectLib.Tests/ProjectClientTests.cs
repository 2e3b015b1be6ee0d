using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using ProtoBuf;
using ProtoBuf.Meta;
using Xunit;

namespace ProjectLib.Tests
{
    [DataContract, ProtoContract]
    public class NoteMemento : ProjectMemento
    {
        [DataMember, ProtoMember(1)] public string Text { get; set; }
    }

    /// <summary>A program's part of the show: one note, saved and loaded by the project client.</summary>
    public class NoteItem : IProjectItem
    {
        private readonly string name;
        public string Text;
        public bool Unsaved;
        public NoteItem(string name) { this.name = name; }
        public string Name() => name;
        public string FileName() => name;
        public int DataMajorVersion() => 1;
        public int DataMinorVersion() => 0;
        public void Load(ProjectItemMemento itemMemento) => Text = (itemMemento?.Memento as NoteMemento)?.Text;
        public void WaitForLoadCompletion() { }
        public void Save(out ProjectItemMemento itemMemento) =>
            itemMemento = new ProjectItemMemento(new NoteMemento { Text = Text }, name, name, 1, 0, Unsaved);
        public void ClearUnsavedDataFlag() => Unsaved = false;
        public bool UnsavedData() => Unsaved;
        public void Clear() => Text = null;
        public void SafeShutdown() { }
        public void WaitForSafeShutdownCompletion() { }
        public bool CheckValidDataVersion(int major) => major == 1;
    }

    public class ProjectClientTests
    {
        static readonly NoteItem Lz4Note = new NoteItem("Lz4Note");
        static readonly NoteItem PbNote = new NoteItem("PbNote");
        static readonly IProjectClient Client = Start();

        // A front panel's project client with its items registered. Project.InitClient cannot run
        // here: its WCF binding needs reliable sessions, which Mono's System.ServiceModel lacks.
        static IProjectClient Start()
        {
            var client = new Client(ComponentType.FrontPanel, "Group1", 1, 42);
            client.AddProjectItem(Lz4Note, MementoSerializationScheme.Lz4Compressed);
            client.AddDataContractLz4Serialization(Lz4Note, new List<Type> { typeof(NoteMemento) });
            var model = RuntimeTypeModel.Create();
            model.Add(typeof(ProjectMemento), true).AddSubType(100, typeof(NoteMemento));
            client.AddProjectItem(PbNote, MementoSerializationScheme.ProtoBuf);
            client.AddProtoBufSerialization(PbNote, model);
            client.CurrentClientState = ClientState.Ready;
            return client;
        }

        static byte[] Save(string item, SaveRequestDataMode mode = SaveRequestDataMode.SaveCurrentDataIfAny)
        {
            Client.NotifyCommandModeChange(CommandMode.Save);
            try { return Client.SaveProjectItem(item, mode); }
            finally { Client.NotifyCommandModeChange(CommandMode.Reset); }
        }

        static void Load(string item, byte[] data)
        {
            Client.NotifyCommandModeChange(CommandMode.Load);
            try { Client.LoadProjectItem(item, data); }
            finally { Client.NotifyCommandModeChange(CommandMode.Reset); }
        }

        [Fact]
        public void ItemDataWrittenToTheShowFolderLoadsBackIntoTheItem()
        {
            var show = Path.Combine(Path.GetTempPath(), "ProjectLibTests", Guid.NewGuid().ToString());
            try
            {
                Lz4Note.Text = "fader 3 at -6 dB";
                IPerformsFileSystemOperations saved = new SaveableBinaryItemData("LocalFrontPanel1", Save("Lz4Note"));
                saved.SaveToFileSystem(show);

                Lz4Note.Text = "changed";
                var loaded = new LoadableBinaryItemData("LocalFrontPanel1", "LocalFrontPanel1", "Lz4Note.dat");
                ((IPerformsFileSystemOperations)loaded).LoadFromFileSystem(show);
                Assert.Equal("Lz4Note", loaded.ItemName);
                Load(loaded.ItemName, loaded.Data);

                Assert.Equal("fader 3 at -6 dB", Lz4Note.Text);
            }
            finally
            {
                if (Directory.Exists(show)) Directory.Delete(show, true);
            }
        }

        [Fact]
        public void ProtoBufItemDataLoadsBackIntoTheItem()
        {
            PbNote.Text = "scene 12";
            var data = Save("PbNote");
            PbNote.Text = "changed";

            Load("PbNote", data);

            Assert.Equal("scene 12", PbNote.Text);
        }

        [Fact]
        public void DataOfASchemeTheItemHasNoSerializerForIsRefused()
        {
            PbNote.Text = "scene 12";
            var protoBufData = Save("PbNote");

            Assert.Throws<InvalidOperationException>(() => Load("Lz4Note", protoBufData));
        }

        [Fact]
        public void SaveIfDirtyGivesNoDataForACleanItemAndClearsTheFlagOfADirtyOne()
        {
            Lz4Note.Unsaved = false;
            Assert.Null(Save("Lz4Note", SaveRequestDataMode.SaveIfDirty));

            Lz4Note.Unsaved = true;
            Assert.NotNull(Save("Lz4Note", SaveRequestDataMode.SaveIfDirty));
            Assert.False(Lz4Note.Unsaved);
        }

        [Fact]
        public void ItemsAreSavedOnlyInSaveMode()
        {
            Client.NotifyCommandModeChange(CommandMode.Load);
            try { Assert.Throws<InvalidOperationException>(() => Client.SaveProjectItem("Lz4Note", SaveRequestDataMode.SaveCurrentDataIfAny)); }
            finally { Client.NotifyCommandModeChange(CommandMode.Reset); }
        }
    }

    /// <summary>A client's proxy that reports Busy until the test lets its request finish.</summary>
    internal sealed class GatedProxy : ProxyClient
    {
        public readonly ManualResetEventSlim Sent = new ManualResetEventSlim();
        public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

        public GatedProxy() : base(new ProxyClientDetails(ComponentType.FrontPanel, "pc", "127.0.0.1", "Group1", 1, true), Guid.NewGuid())
        {
            TxRx = new RequestTxRx("GatedProxy", ThreadPriority.Normal);
        }

        public override bool CommsReady => true;
        public override ProxyClient Clone() => this;

        protected override void ExecuteWorkRequest(ClientWorkRequest request)
        {
            request.UpdateResult(new List<WorkElementData>(), RequestStatus.ExecutedOk, "", "");
            ReceiveRequestReply(request);
            Sent.Set();
        }

        protected override ProcessingStatus GetClientProcessingStatus(ClientWorkRequest request) =>
            Done.IsSet ? ProcessingStatus.Idle : ProcessingStatus.Busy;
    }

    public class ProxyClientTests
    {
        [Fact]
        public void ARequestRefusedWhileAnotherRunsLeavesTheRunningOneToFinish()
        {
            using (var proxy = new GatedProxy())
            {
                var running = Task.Run(() => proxy.ProcessRequest(new SafeShutdownWorkRequest("Lz4Note", "FrontPanel1")));
                proxy.Sent.Wait();

                Assert.Throws<InvalidOperationException>(() => proxy.ProcessRequest(new SafeShutdownWorkRequest("PbNote", "FrontPanel1")));
                proxy.Done.Set();
                running.Wait();
            }
        }
    }
}
