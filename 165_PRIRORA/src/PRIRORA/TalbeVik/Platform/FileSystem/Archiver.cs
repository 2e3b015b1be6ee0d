/*
 * Wraps the Ionic.Zip library behind calls that take a file path, open the archive, do one job and
 * dispose it before returning, so no archive handle outlives a call. Zip builds an archive from a
 * directory and UnZip extracts one. GetComment and SetComment read and rewrite the archive
 * comment, and the entry methods read, test for or replace single entries by their path inside the
 * archive. Apart from GetComment and the diagnostic listing, failures surface as
 * ZipFileOpException, which wraps the underlying exception when one was caught.
 */
namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    using Ionic.Zip;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Security.AccessControl;
    using PRIRORA.Severity;

    /// <summary>
    /// Pairs an entry's path inside an archive with an in-memory copy of its uncompressed content,
    /// as filled by TryGetZipEntryStreamDatas.
    /// </summary>
    public class ZipEntryStreamData
    {
        public string ZipEntryPathName { get; set; }

        public MemoryStream ZipEntryStream { get; set; }
    }

    public class Archiver
    {
        private readonly SeverityTraceSource trace = new SeverityTraceSource("Archiver");

        /// <summary>
        /// Buffer size in bytes (64 KiB) for the FileStreams opened in Zip and GetComment.
        /// </summary>
        private const int BufferSize = 65536;

        public Archiver()
        {
        }

        /// <summary>
        /// Throws before any file is touched if dirPath is not an existing directory or holds
        /// neither files nor subdirectories; these two exceptions carry no inner exception and are
        /// not traced. A comment that is empty or only whitespace leaves the archive comment unset.
        /// </summary>
        public void Zip(string zipFilePath, string dirPath, string comment = "")
        {
            trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Zip called with dir path {0}, archive path {1}, comment='{2}'", dirPath, zipFilePath,
                comment);

            if (!Directory.Exists(dirPath))
            {
                throw new ZipFileOpException("Archiver: invalid directory");
            }
            if ((Directory.GetDirectories(dirPath).Length == 0) && (Directory.GetFiles(dirPath).Length == 0))
            {
                throw new ZipFileOpException("Archiver: no data to create archive");
            }

            try
            {
                // Truncate empties an existing archive in place and CreateNew makes a new one, so
                // an earlier archive at zipFilePath is replaced rather than added to.
                FileMode openFlags = File.Exists(zipFilePath) ? FileMode.Truncate : FileMode.CreateNew;
                // Opened with write-only rights and FileShare.None, so no other handle can open
                // the archive while it is being built.
                using (var fs = new FileStream(zipFilePath, openFlags, System.Security.AccessControl.FileSystemRights.Write, FileShare.None, BufferSize, FileOptions.None))
                {
                    using (var zip = new ZipFile())
                    {
                        zip.AddDirectory(dirPath);
                        if (!string.IsNullOrWhiteSpace(comment))
                        {
                            zip.Comment = comment;
                        }
                        // The archive is saved into the already opened stream rather than to a
                        // path, so the mode and sharing chosen above apply to the write.
                        zip.Save(fs);
                    }
                    // Flush(true) also flushes the operating system's buffers to disk, so the
                    // archive is on disk before Zip returns.
                    fs.Flush(true);
                }
            }
            catch (Exception exception)
            {
                // Any failure while opening, building or saving is traced and rethrown wrapped,
                // with the original as the inner exception.
                trace.TraceEvent(TraceEventType.Error, 0, "Unzip: Could not Zip archive: exception {0}", exception);
                throw new ZipFileOpException("Archiver: Could not Zip archive", exception);
            }
        }

        /// <summary>
        /// Both paths must be non-blank; otherwise the call is traced and rejected before the
        /// archive is opened.
        /// </summary>
        public void UnZip(string zipFilePath, string unpackDestPath)
        {
            if (string.IsNullOrWhiteSpace(zipFilePath) || string.IsNullOrWhiteSpace(unpackDestPath))
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Unzip: bad archive path");
                throw new ZipFileOpException("Bad path for unzip");
            }

            trace.TraceEvent(TraceEventType.Information, 0, "Unzip called with archive path {0} destPath {1}", zipFilePath, unpackDestPath);

            try
            {
                using (var zip = new ZipFile(zipFilePath))
                {
                    // Extracts every entry under unpackDestPath, keeping the folder structure
                    // stored in the archive.
                    zip.ExtractAll(unpackDestPath);
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Unzip: Could not Unzip archive: exception {0}", exception);
                throw new ZipFileOpException("Archiver: Could not unzip archive", exception);
            }
        }
        /// <summary>
        /// Never throws: any exception, including one from a null or missing path, is traced and
        /// turned into an empty string, so an empty result does not by itself show that the archive
        /// has no comment.
        /// </summary>
        public string GetComment(string zipFilePath)
        {
            string retVal;
            try
            {
                // FileShare.None keeps other handles out while the comment is read, and
                // FileMode.Open requires the file to exist already.
                using (FileStream fs = new FileStream(zipFilePath, FileMode.Open, FileSystemRights.Read, FileShare.None, BufferSize, FileOptions.None))
                {
                    using (ZipFile zip = ZipFile.Read(fs))
                    {
                        retVal = zip.Comment;
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "cannot get comment for this file ({0}) {1}", (zipFilePath ?? "NULL"), ex.Message);
                return "";
            }
        }

        /// <summary>
        /// A null comment is ignored without error, while an empty string is written as the new
        /// comment.
        /// </summary>
        public void SetComment(string zipFilePath, string comment)
        {
            if (comment == null)
            {
                return;
            }

            try
            {
                using (ZipFile zip = ZipFile.Read(zipFilePath))
                {
                    zip.Comment = comment;
                    // Saving to the path the archive was read from rewrites that same file, with
                    // the new comment and the existing entries.
                    zip.Save(zipFilePath);
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Could not set archive comment on ({0}) {1}", zipFilePath, ex);
                throw new ZipFileOpException("Archiver: Could not set archive comment.", ex);
            }
        }

        /// <summary>
        /// Returns only the requested entries that exist, in the order requested; names with no
        /// matching entry are skipped silently, and a name given twice yields two separate copies.
        /// A missing archive or any read error raises ZipFileOpException. Each returned
        /// MemoryStream belongs to the caller.
        /// </summary>
        public IEnumerable<ZipEntryStreamData> TryGetZipEntryStreamDatas(string zipFilePath, IEnumerable<string> zipEntryPathNames)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "TryGetZipEntryStreamDatas: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                var myStreams = new List<ZipEntryStreamData>();

                // The whole list is extracted into memory before the ZipFile is disposed, so the
                // streams stay readable after the archive is closed.
                using (var myZip = new ZipFile(zipFilePath))
                {
                    foreach (string entryPathName in zipEntryPathNames)
                    {
                        ZipEntry zipEntry = myZip[entryPathName];
                        if (zipEntry != null)
                        {
                            var data = new ZipEntryStreamData
                            {
                                ZipEntryPathName = entryPathName,
                                ZipEntryStream = new MemoryStream(),
                            };

                            zipEntry.Extract(data.ZipEntryStream);
                            // Writing leaves the MemoryStream positioned after its data; rewinding
                            // lets callers read the content from the start.
                            data.ZipEntryStream.Seek(0, SeekOrigin.Begin);
                            myStreams.Add(data);
                        }
                    }
                }
                return myStreams;
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "TryGetZipEntryStreamDatas threw {0}", exception);
                throw new ZipFileOpException("TryGetZipEntryStreamDatas Could not process Zip file " + zipFilePath, exception);
            }
        }

        /// <summary>
        /// Writes the uncompressed content of one entry into the caller's stream s. An absent entry
        /// raises FileNotFoundException, which the catch below wraps in ZipFileOpException like
        /// every other error.
        /// </summary>
        public void ReadZipEntryToStream(string zipFilePath, string fileEntryToRead, Stream s)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "ReadZipEntryToStream: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                using (var myZip = new ZipFile(zipFilePath))
                {
                    var zipEntry = myZip[fileEntryToRead];
                    if (zipEntry != null)
                    {
                        zipEntry.Extract(s);
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "ReadZipEntryToStream: the file '{0}' in Zip zrchive path '{1}' could not be found", zipFilePath, fileEntryToRead);
                        throw new FileNotFoundException(string.Format("File '{0}' not found in archive '{1}'", fileEntryToRead, zipFilePath));
                    }
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ReadZipEntryToStream threw {0}", exception);
                throw new ZipFileOpException("ReadZipEntryToStream: Could not Read file " + zipFilePath, exception);
            }
        }
        /// <summary>
        /// Answers true or false only for an existing archive; a missing archive throws
        /// ZipFileOpException instead of returning false.
        /// </summary>
        public bool ZipEntryExists(string zipFilePath, string zipFileEntry)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "ZipEntryExists: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                using (var myZip = new ZipFile(zipFilePath))
                {
                    var zipEntry = myZip[zipFileEntry];
                    return zipEntry != null;
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ZipEntryExists threw {0}", exception);
                throw new ZipFileOpException("ZipEntryExists: Could not Read file " + zipFilePath, exception);
            }
        }
        /// <summary>
        /// UpdateEntry replaces the entry named zipFileEntry, or adds it if absent, with content
        /// taken from s. Save with no argument then rewrites the file the ZipFile was opened from.
        /// </summary>
        public void WriteZipEntryViaStream(string zipFilePath, string zipFileEntry, Stream s)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "WriteZipEntryViaStream: no Zip zrchive path {0} exists", zipFilePath);
                    throw new FileNotFoundException("Archive '" + zipFilePath + "' not found");
                }

                using (var myZip = new ZipFile(zipFilePath))
                {
                    myZip.UpdateEntry(zipFileEntry, s);
                    myZip.Save();
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "WriteZipEntryViaStream threw {0}", exception);
                throw new ZipFileOpException("WriteZipEntryViaStream: Could not Read file " + zipFilePath, exception);
            }
        }

        /// <summary>
        /// Prints each entry's name and its ToString text to the console; a missing archive or any
        /// error is only traced, never thrown.
        /// </summary>
        public void DiagPrintZipEntries(string zipFilePath)
        {
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "DiagPrintZipEntries: no Zip zrchive path {0} exists", zipFilePath);
                    return;
                }

                using (var myZip = new ZipFile(zipFilePath))
                {
                    foreach (ZipEntry entry in myZip)
                    {
                        Console.WriteLine("{0} {1}", entry.FileName, entry);
                    }
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "DiagPrintZipEntries threw {0}", exception);
            }
        }

    }
}
