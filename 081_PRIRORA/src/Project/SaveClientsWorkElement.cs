using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
    /// <summary>
    /// Saves client(s) file data to disk.
    /// </summary>
    abstract class SaveClientsWorkElement : WorkElement
    {
        private readonly List<SaveProxyClientWorkElement> saveClientElements = new List<SaveProxyClientWorkElement>();
        private readonly WorkElement writeElement;
        private readonly WorkElement metadataElement;
        private List<ProxyClient> clientsToSave;

        protected SaveClientsWorkElement(int id, string description, List<ProxyClient> clients, ThreadPriority? priority = null) : base(id, description, priority)
        {
            ClientsToSave = clients;
            CreateSaveClientElements();
            // Metadata and writing both target the project temp folder, which the zip and
            // background copy read from later.
            metadataElement = new CreateMetadataWorkElement(this, "Create file metadata for save", SystemFilePaths.ProjectTempDir, ClientsToSave.Select(client => client.Details).ToList());
            writeElement = new SaveClientDataToFileSystemWorkElement(this, SystemFilePaths.ProjectTempDir, priority);
        }

        public List<ProxyClient> ClientsToSave
        {
            get => clientsToSave;
            set => clientsToSave = value;
        }

        protected override void DoTheWork()
        {
            // All clients are saved before any output is gathered, and metadata is created only
            // after that.
            saveClientElements.ForEach(element => element.Run());
            saveClientElements.ForEach(AddClientOutput);

            metadataElement.Run();
            // Metadata output joins the client data in the write input, so one write covers both.
            writeElement.InputData.AddRange(metadataElement.OutputData);
            writeElement.Run();

            var clientNames = ClientsToSave.Select(client => client.Details.TagName).ToList();
            FeedbackData.Add(new ClientModificationLogData { ModificationType = Modification.Save, DataModificationTime = DateTime.Now, ModifiedClientNames = clientNames });
        }

        protected void AddArchiveNotes(string notes)
        {
            ArchiveNotesWrapper notesWrapper = new ArchiveNotesWrapper{ Notes = new ArchiveNotes { UserEditableNotes = notes } };
            writeElement.InputData.Add(notesWrapper);
        }

        private void CreateSaveClientElements()
        {
            foreach (ProxyClient client in ClientsToSave)
            {
                // If the client already has a folder in the temp dir, the existing data types are
                // reused; otherwise fresh data is requested from the client.
                SaveRequestDataMode mode = Directory.Exists(Path.Combine(SystemFilePaths.ProjectTempDir, client.Details.TagName)) ? SaveRequestDataMode.SaveIfDirty : SaveRequestDataMode.ClearDirtyFlag;
                saveClientElements.Add(new SaveProxyClientWorkElement(this, "Save proxy client " + client.Details?.ToString(), client, mode));
            }
        }

        void AddClientOutput(SaveProxyClientWorkElement element)
        {
            writeElement.InputData.AddRange(element.OutputData);
        }
    }
}
