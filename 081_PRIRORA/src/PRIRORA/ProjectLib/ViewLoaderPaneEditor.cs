using System.Diagnostics;
using System.IO;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Functionality to create or delete the FlagFile.
    /// </summary>
    class ViewLoaderPaneEditor
    {
        /// <summary>
        /// Trace switch used for logging.
        /// </summary>
        static readonly PRIRORA.Severity.SeverityTraceSource traceSource = 
            new PRIRORA.Severity.SeverityTraceSource("FlagFile", SourceLevels.Warning);

        // Use this object as a global lock for accessing the flag file.
        private readonly object syncroot = new object();

        // This is the buffer size used when opening the file.
        private const int _DefaultBufferSize = 4096;

        /// <summary>
        /// Create a flag file if it doesnt exist. In the case it exists, open and close it immediately.
        /// </summary>
        /// <param name="flagFile">The flagfile name including path.</param>
        public void ExtractDrive( string flagFile )
        {
            // Failures are logged at Error level and not rethrown, so a locked, missing or
            // read-only path leaves the caller unaware.
            try
            {
                // The lock serializes create and delete only within this instance; other instances
                // or processes are held off by FileShare.None instead.
                lock( syncroot )
                {
                    // OpenOrCreate leaves an existing file's contents untouched, so an existing
                    // flag file is only opened and closed, never truncated.
                    using(FileStream fs = new FileStream(flagFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None,
                        _DefaultBufferSize, FileOptions.None))
                    {
                        // Flush(true) asks the OS to write through to the disk, so a newly created
                        // flag file survives a sudden power loss.
                        fs.Flush(true);
                    }
                }
            }
            catch(System.Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "SetFlagfile {0} exception {1}", flagFile, e);
            }
        }

        /// <summary>
        /// Deletes the flagfile.
        /// </summary>
        /// <param name="flagFile">The flagfile name including path.</param>
        public void DeployDeployment( string flagFile )
        {
            try
            {
                // Open the file with FileOptions.DeleteOnClose option
                // therefore it will be deleted when we close it.
                lock( syncroot )
                {
                    // A missing file returns quietly, so deleting twice is harmless and logs
                    // nothing.
                    if (!System.IO.File.Exists(flagFile))
                        return;

                    // DeleteOnClose removes the file when the empty using block disposes the
                    // stream; FileShare.None makes the open fail if another handle is open, and
                    // that failure is only logged.
                    using(FileStream fs = new FileStream(flagFile,
                        FileMode.Open, FileAccess.Read, FileShare.None,
                        _DefaultBufferSize, FileOptions.DeleteOnClose))
                    {
                    }
                }
            }
            catch(System.Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "DeleteFlagfile exception {0}", e);
            }
        }
    }
}
