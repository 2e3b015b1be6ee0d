using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TempestUtils;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace Project
{
    /// <summary>
    /// Work element instance for creating the metadata of the saved client data.
    /// </summary>
    class CreateMetadataWorkElement : WorkElement
    {
        private readonly string savePath;
        private List<ProxyClientDetails> clientsToSave;
        private ProjectMetadata createdMetadata;

        public List<ProxyClientDetails> ClientsToSave
        {
            get => clientsToSave;
            private set => clientsToSave = value;
        }

        public ProjectMetadata CreatedMetadata
        {
            get => createdMetadata;
            private set => createdMetadata = value;
        }

        public CreateMetadataWorkElement(WorkElement parent, string description, string path, List<ProxyClientDetails> clients) : base(parent, description)
        {
            savePath = path;
            ClientsToSave = clients;
        }

        /// <summary>
        /// Missing clients are added before metadata is built so that SavedClients holds the full
        /// merged list.
        /// </summary>
        protected override void DoTheWork()
        {
            AddMissingClients();
            CreateMetadata(savePath);
        }

        void CreateMetadata(string path)
        {
            Model mediaParser = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            SampleRate videoProcessor = SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate.GetValue();

            // The new metadata and a legacy ProjectInfo are both written for the same path.
            CreatedMetadata = new ProjectMetadata(mediaParser, videoProcessor)
            {
                MajorVersion = 5,
                MinorVersion = 0,
                FullPathOnDisk = path,
                SavedClients = ClientsToSave,
                LastSavedTime = System.DateTime.Now,
                SystemSoftwareVersionsStr = ProcessUtil.ExecutableFileVersion
            };

            XmlMetadataWrapper newMetadata = new XmlMetadataWrapper() { Metadata = CreatedMetadata };
            LegacyProjectMetadataWrapper legacyMetadata = new LegacyProjectMetadataWrapper() { Metadata = new ProjectInfo(path) };

            OutputData.Add(newMetadata);
            OutputData.Add(legacyMetadata);

            FeedbackData.Add(newMetadata);
            FeedbackData.Add(legacyMetadata);
        }

        /// <summary>
        /// Adds currently known clients, then clients from metadata already in the temp folder,
        /// skipping any tag name already present, so no tag appears twice and earlier entries win.
        /// </summary>
        private void AddMissingClients()
        {
            foreach (var url in Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.GetCurClientMetadata())
            {
                if (!ClientsToSave.Exists(client => client.TagName == url.TagName))
                {
                    ClientsToSave.Add(url);
                }
            }

            if (MetadataUtils.AnyMetadataExistsInDir(SystemFilePaths.ProjectTempDir))
            {
                foreach (var savedClient in MetadataUtils.LoadMetadataFromDir(SystemFilePaths.ProjectTempDir).SavedClients)
                {
                    if (!ClientsToSave.Exists(client => client.TagName == savedClient.TagName))
                    {
                        ClientsToSave.Add(savedClient);
                    }
                }
            }
        }
    }
}
