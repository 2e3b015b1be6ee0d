/*
 * Copies the given path into the project server's background folder. If the server then reports a
 * last saved directory, it records feedback with that directory's full path and last write time as
 * a directory copy.
 */
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;

namespace Project
{
    /// <summary>
    /// Work element that saves Bgnd data to the background folder.
    /// </summary>
    internal class GroupConverterPaneEditor : WorkElement // Save Bgnd
    {
        private readonly string sourcePath;

        public GroupConverterPaneEditor(WorkElement parent, string description, string path) : base(parent, description)
        {
            sourcePath = path;
        }

        protected override void DoTheWork()
        {
            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Background.CopyToBackground(sourcePath);
            var lastSavedDir = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Background.GetLastSavedDir();

            // A null directory skips only the feedback entry, because the copy has already run.
            if (lastSavedDir == null) return;

            var dirInfo = lastSavedDir;
            FeedbackData.Add(new FileModificationLogData { ModificationType = FileModificationType.CopyToBackgroundDir, FsPath = dirInfo.FullName, ModificationTime = dirInfo.LastWriteTime, IsDir = true });
        }
    }
}
