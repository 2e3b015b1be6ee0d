using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using LZ4;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project
{
    internal class ReadVersion1ClientsDataWorkElement : ReadClientsDataWorkElement
    {
        public ReadVersion1ClientsDataWorkElement (WorkElement parent, string description, List<ProxyClient> clients, ProjectMetadata projectMetadataLatest)
            : base (parent, description, clients, projectMetadataLatest)
        {}

        protected override void DoTheWork ()
        {
            this.LoadAllVersion1ClientData ();
            this.ReadDataForClients ();
            this.ClearVersion1ClientFiles ("LocalAudioServer1");
            this.ClearVersion1ClientFiles ("LocalFrontPanel1");
        }

        private void LoadAllVersion1ClientData ()
        {
            urlInitialized.TraceEvent (TraceEventType.Information, 0, "LoadAllVersion1ClientData called for {0}", this.Metadata.FullPathOnDisk);
            this.Metadata.SavedClients.Clear ();
            this.Metadata.SavedClients.Add (new ProxyClientDetails (new ClientDetails (ComponentType.AudioServer, "localhost", "dummy", 1), "127.0.0.1", isLocal: true) { TagName = "LocalAudioServer1" });
            this.Metadata.SavedClients.Add (new ProxyClientDetails (new ClientDetails (ComponentType.FrontPanel, "localhost", "dummy", 1), "127.0.0.1", isLocal: true) { TagName = "LocalFrontPanel1" });
        }

        private void ClearVersion1ClientFiles (string clientTag)
        {
            urlInitialized.TraceEvent (TraceEventType.Information, 0, "ClearVersion1ClientFiles called for {0}", clientTag);
            string clientDataPath = Path.Combine (this.DataPath, clientTag);

            var files = this.GetFilesInDirectory (clientDataPath);
            foreach (string file in files)
                File.Delete (Path.Combine (this.DataPath, clientTag, file));
        }

        protected override BinaryProjectItemData CreateItemData (string clientTagName, string dataDir, string itemName)
        {
            var memStream = new MemoryStream ();
            var dataStream = new LZ4Stream (memStream, CompressionMode.Compress, false, 1048576);
            return new LegacyProjectItemData (clientTagName, dataDir, itemName)
            { 
                MemStream = memStream, CompressionStream = dataStream
            };
        }

        protected override string GetClientDirectoryName (ProxyClientDetails details)
        {
            if (details.IsLocal && details.NetworkIndex == 1)
            {
                string clientType = details.Type.ToString ();
                return String.Format ("{0}{1}", clientType, 0);
            }

            return "dummy";
        }
    }
}
