using System;

namespace PRIRORA.Severity
{
    public class FileCanBeArchivedEventArgs : EventArgs
    {
        public FileCanBeArchivedEventArgs(string path)
        {
            Path = path;
        }

        /// <summary>The closed log file.</summary>
        public string Path { get; }
    }
}
