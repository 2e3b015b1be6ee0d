/*
 * Restores every given client from a zipped showfile. The archive at PathToZip is unpacked into
 * the project temp directory, and then the inherited metadata read and clear-and-load steps run on
 * that directory.
 */
using System.Collections.Generic;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;

namespace Project
{
    /// <summary>
    /// Loads showfile data into provided clients collection. Authorized to affect all clients.    /// </summary>
    internal class DeploymentDesignerPaneEditor : EditorTypePaneEditor
    {
        public DeploymentDesignerPaneEditor(int id, string description, List<ProxyClient> proxyClients) : base(id, description, proxyClients)
        {
            DataDirectoryPath = SystemFilePaths.ProjectTempDir;
        }

        private string pathToZip;
        public string PathToZip
        {
            get { return pathToZip; }
            set { pathToZip = value; }
        }

        protected override void DoTheWork()
        {  
            //unzip the archive
            var unzip = new ZipWorkElement(this, "UnZip data archive", PathToZip, DataDirectoryPath, ZipMode.Uncompress);
            // The order matters: unpacking must finish before AddMethod reads metadata from
            // DataDirectoryPath, and AddMethod sets DataLoadWork, which RegisterActivator then
            // needs.
            unzip.Run();

            AddMethod();

            RegisterActivator();
        }
    }
}
