/*
 * Builds the project metadata for a save. It first extends the client list with clients known to
 * the server state and with clients recorded in any metadata already in the temp directory,
 * matching on TagName. It then creates ProjectMetadata from the current model and sample rate and
 * wraps it in both an XML wrapper and a legacy wrapper. Both wrappers go to output and to
 * feedback; the caller forwards the output to its file-system step.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace Project
{
    internal class WindowEditorPaneEditor : WorkElement
    {
        private readonly string metadataPath;

        /// <summary>
        /// The list passed to the constructor is extended in place by MergeKnownClients, so the
        /// caller's list object gains the merged entries.
        /// </summary>
        public List<ProxyClientDetails> ClientsToSave { get; private set; }
        public ProjectMetadata CreatedMetadata { get; private set; }


        public WindowEditorPaneEditor(WorkElement parent, string description, string path,
            List<ProxyClientDetails> clientsToSave) : base(parent, description)
        {
            metadataPath = path;
            ClientsToSave = clientsToSave;
        }

        protected override void DoTheWork()
        {
            // Merging must finish first, because CreateMetadata stores ClientsToSave as
            // SavedClients.
            MergeKnownClients();
            CreateMetadata(metadataPath);
        }

        private void CreateMetadata(string path)
        {
            Model model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            SampleRate sampleRate = ((EnumSettingViewer<SampleRate>)SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate).GetValue();
            CreatedMetadata = new ProjectMetadata(model, sampleRate)
            {
                MajorVersion = 5, MinorVersion = 0, FullPathOnDisk = path, SavedClients = ClientsToSave,
                LastSavedTime = DateTime.Now, SystemSoftwareVersionsStr = ProcessUtil.ExecutableFileVersion
            };
            XmlMetadataWrapper xmlMetadataWrapper = new XmlMetadataWrapper { Metadata = CreatedMetadata };
            LegacyProjectMetadataWrapper legacyProjectMetadataWrapper = new LegacyProjectMetadataWrapper
                { Metadata = new ProjectInfo(path) };
            OutputData.Add(xmlMetadataWrapper);
            OutputData.Add(legacyProjectMetadataWrapper);
            FeedbackData.Add(xmlMetadataWrapper);
            FeedbackData.Add(legacyProjectMetadataWrapper);
        }

        private void MergeKnownClients()
        {
            foreach (ProxyClientDetails currentClient in Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.GetCurClientMetadata())
            {
                ProxyClientDetails details = currentClient;
                // Matching is on TagName, so the first entry wins. Entries passed in take
                // precedence over server-state entries, which take precedence over entries from
                // saved metadata. Example: if "A" is already in the list, a server entry tagged
                // "A" is skipped.
                if (!ClientsToSave.Exists(existing => existing.TagName == details.TagName))
                {
                    ClientsToSave.Add(details);
                }
            }

            // Saved metadata is loaded only when some exists in the temp directory, so a first
            // save merges server-state clients alone.
            if (MetadataUtils.AnyMetadataExistsInDir(SystemFilePaths.ProjectTempDir))
            {
                foreach (ProxyClientDetails savedClient in MetadataUtils
                    .LoadMetadataFromDir(SystemFilePaths.ProjectTempDir).SavedClients)
                {
                    ProxyClientDetails details = savedClient;
                    if (!ClientsToSave.Exists(existing => existing.TagName == details.TagName))
                    {
                        ClientsToSave.Add(details);
                    }
                }
            }
        }
    }
}
