/*
 * Creates the target directory if it is missing, then asks each input item that implements
 * IPerformsFileSystemOperations to save itself into that directory.
 */
using System.IO;
using PRIRORA.ProjectLib;
namespace Project
{
    internal class GroupPaneEditor : WorkElement
    {
        private readonly string targetDirectory;
        public GroupPaneEditor(WorkElement parent, string directory, System.Threading.ThreadPriority? priority = null) : base(parent, "Save all client data to FS", priority) => targetDirectory = directory;
		protected override void DoTheWork()
        {
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }
            // Items that do not implement the interface fall out of the as-cast and are skipped
            // without error.
            foreach (WorkElementData data in InputData)
            {
                (data as IPerformsFileSystemOperations)?.SaveToFileSystem(targetDirectory);
            }
        }
    }
}
