/*
 * Validates memento byte payloads and moves them between disk and memory, one file per memento.
 * Callers can check a batch of paths with the two validity predicates before calling
 * ReadMementosFromFiles or WriteMementosToFiles. Both batch methods delegate each entry to a
 * private per-file helper, and the write path pairs mementos with paths by position. Every
 * per-file failure is traced as an error through the injected trace source and then rethrown to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.OfflineConfig.Network.Data;
using PRIRORA.Severity;

namespace PRIRORA.OfflineConfig.Browser
{
    public class MementoUtils
    {
        private readonly SeverityTraceSource m_trace;

        public MementoUtils(SeverityTraceSource trace)
        {
            m_trace = trace;
        }

        /// <summary>
        /// True only when the sequence is non-null and every path names an existing file; an empty
        /// sequence passes.
        /// </summary>
        public bool FilePathsValidForReading(IEnumerable<string> paths)
        {
            return paths != null && paths.All(File.Exists);
        }

        /// <summary>
        /// The opposite rule for writing: true only when no path already exists, so a later write
        /// never replaces a file; an empty sequence also passes.
        /// </summary>
        public bool FilePathsValidForWriting(IEnumerable<string> paths)
        {
            return paths != null && !paths.Any(File.Exists);
        }

        public bool MementosAreValid(IEnumerable<Memento> mementos)
        {
            // Rejects the batch if any memento carries a zero-length payload.
            return mementos != null && mementos.All(m => m.DataBytes.Length > 0);
        }

        public IEnumerable<Memento> ReadMementosFromFiles(IEnumerable<string> paths)
        {
            // ToList forces every file to be read now, so a read exception surfaces here rather
            // than during later enumeration.
            return paths.Select(ReadMementoFromFile).ToList();
        }

        public void WriteMementosToFiles(IEnumerable<Memento> mementos, IEnumerable<string> paths)
        {
            Memento[] mementoArray = mementos.ToArray();
            string[] pathArray = paths.ToArray();
            // Entries are paired by index, for example the third memento goes to the third path,
            // so the counts must match before anything is written.
            if (mementoArray.Length != pathArray.Length)
            {
                throw new InvalidOperationException("Memento and file array lengths differ!");
            }
            for (int i = 0; i < mementoArray.Length; i++)
            {
                WriteMementoToFile(pathArray[i], mementoArray[i]);
            }
        }

        private Memento ReadMementoFromFile(string filePath)
        {
            try
            {
                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] bytes = new byte[file.Length];
                    int numBytesToRead = bytes.Length;
                    int numBytesRead = file.Read(bytes, 0, numBytesToRead);
                    m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                        "ReadMementoFromFile: read {0} bytes from {1}", numBytesRead, filePath);
                    return new Memento(bytes);
                }
            }
            catch (Exception e)
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "ReadMementoFromFile: Exception when reading memento from {0}:{1}", filePath, e);
                throw;
            }
        }

        private void WriteMementoToFile(string filePath, Memento memento)
        {
            try
            {
                // Checked again per file so that a path that appeared after
                // FilePathsValidForWriting still refuses the write; the exception is traced and
                // rethrown by the catch below.
                if (File.Exists(filePath))
                {
                    throw new InvalidOperationException("File path for write already exists (" + filePath + ")");
                }
                using (FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    file.Write(memento.DataBytes, 0, memento.DataBytes.Length);
                    m_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                        "WriteMementoToFile: wrote {0} bytes to {1}", memento.DataBytes.Length, filePath);
                }
            }
            catch (Exception e)
            {
                m_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "WriteMementoToFile: Exception when writing memento to {0}:{1}", filePath, e);
                throw;
            }
        }
    }
}
