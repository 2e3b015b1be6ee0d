using System.IO;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;


namespace Project
{
    /// <summary>
    /// Copies project data to the background store.
    /// </summary>
    internal class CopyToBackgroundWorkElement : WorkElement
    {
        private readonly string copySource;
        public CopyToBackgroundWorkElement(WorkElement containerWorkElement, string desc, string copySource) : base(containerWorkElement, desc)
        {
            this.copySource = copySource;
        }

        #region Overridden methods
        /// <summary>
        /// Copies the data to the background store and records the modification.
        /// </summary>
        protected override void DoTheWork()
        {
            // The copy runs first; the log entry below records the newest background directory
            // afterwards, not necessarily the one just written.
            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Background.CopyToBackground(copySource);

            DirectoryInfo di = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Background.GetLastSavedDir();
            // If no saved directory is found, no log entry is added and the caller keeps its
            // previous last-save time.
            if (di != null)
            {
                FeedbackData.Add(new FileModificationLogData
                {
                    ModificationType = FileModificationType.CopyToBackgroundDir,
                    FsPath = di.FullName,
                    ModificationTime = di.LastWriteTime,
                    IsDir = true
                });
            }
        }
        #endregion
    }
}
