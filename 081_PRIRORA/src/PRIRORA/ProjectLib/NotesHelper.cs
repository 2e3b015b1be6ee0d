using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;
using System.IO;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Reads and writes user notes either in a Notes.xml entry inside a show archive or in the
    /// archive comment when that entry is absent.
    /// </summary>
    public class NotesHelper
    {
        #region Public

        public event EventHandler<UserNotesChangedEventArgs> UserNotesChanged;

        public class UserNotesChangedEventArgs : EventArgs
        {
            private string zipFilePath;
            private string notes;
            public UserNotesChangedEventArgs() { }

            public string ZipFilePath
            {
                get { return zipFilePath; }
                set { zipFilePath = value; }
            }

            public string Notes
            {
                get { return notes; }
                set { notes = value; }
            }
        }

        /// <summary>
        /// Stores provided notes on the specified showfile.
        /// If the showfile has Notes.xml file contained it's updated, otherwise provided notes are stored in the archive comment. 
        /// </summary>
	    public void SetNotesOnArchive(String zipFilePath, String newNotes)
        {
            // NOTE: please do not change 'Notes.xml' naming as they are required for robustness
            // to find notes in all possible showfiles.
            if (FileSystemFuncs.ZipEntryExists(zipFilePath, NotesFileName))
            {
                // NotesFileName - has its own invariant notes part (mixer name, etc, format created by the server),
                // when saving notes we should not clear out the invariant part of the notes,
                // this is why we are loading, replacing user notes and storing again. 
                var fileSerializableObject = new ArchiveNotes { UserEditableNotes = newNotes };

                using (var ms = new MemoryStream())
                {
                    // Only UserEditableNotes is set on the new object, so the entry written holds
                    // just the user notes.
                    FileSerializableObject<ArchiveNotes>.SerializeToStreamViaXmlSerializer(fileSerializableObject, ms, null);

                    // Rewind so the zip writer copies the serialized XML from the start rather
                    // than from the end of the stream.
                    ms.Seek(0, SeekOrigin.Begin);

                    FileSystemFuncs.WriteZipEntryViaStream(zipFilePath, NotesFileName, ms);
                }
             }
            else // for DIYShows - just put the notes in the archive comments
            {
                FileSystemFuncs.SetComment(zipFilePath, newNotes);
            }

            // Copied to a local so an unsubscribe between the check and the call cannot cause a
            // null call; the sender passed is null.
            var handler = UserNotesChanged;
            if (handler != null)
                handler(null, new UserNotesChangedEventArgs { ZipFilePath = zipFilePath, Notes = newNotes});
        }

        /// <summary>
        /// Gets user notes from provided showfile.
        /// </summary>
	    public String GetUserNotesOnArchive(String zipFilePath)
	    {
		    if (FileSystemFuncs.ZipEntryExists(zipFilePath, NotesFileName))
		    {
			    using (var ms = new MemoryStream())
			    {
				    FileSystemFuncs.ReadZipEntryToStream(zipFilePath, NotesFileName, ms);

				    // Rewind after the read filled the stream, otherwise deserialization would
				    // start at the end.
				    ms.Seek(0, SeekOrigin.Begin);

				    var serializableObject = FileSerializableObject<ArchiveNotes>.DeserializeFromStreamViaXmlSerializer(ms);

				    // A null result from deserialization yields an empty string instead of null.
				    return serializableObject != null ? serializableObject.UserEditableNotes : "";
			    }
		    }
		    else // for DIYShows - extract notes from archive comments
			    return FileSystemFuncs.GetComment(zipFilePath);
	    }

        /// <summary>
        /// Saves only the user editable portion of notes to the provided file path,
        /// separately from the main Notes.xml archive part.
        /// </summary>
	    public void WriteUserNotesToXmlFile(String filePath, String notes)
	    {
            // Failures are logged and swallowed, so the caller gets no signal that the write
            // failed.
            try
            {
                var fileSerializableObject = new ArchiveNotes { UserEditableNotes = notes};

                FileSerializableObject<ArchiveNotes>.SerializeViaXmlSerializer(fileSerializableObject, filePath);
            }
            catch (Exception e)
            {
                captionSet.TraceEvent(TraceEventType.Error, 0, "WriteUserNotesToXmlFile: Failed to write notes to file {0} {1}", filePath, e);
            }
        }

        /// <summary>
        /// Returns only the user editable notes from the specified file.
        /// </summary>
	    public string ReadUserNotesFromXmlFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    var archiveNotes = FileSerializableObject<ArchiveNotes>.DeserializeViaXmlSerializer(filePath);

                    return archiveNotes != null ? archiveNotes.UserEditableNotes : "";
                }

                captionSet.TraceEvent(TraceEventType.Warning, 0, "ReadUserNotesFromXmlFile: File '{0}' for reading notes does not exist", filePath);
            }
            catch (Exception e)
            {
                captionSet.TraceEvent(TraceEventType.Error, 0, "ReadUserNotesFromXmlFile: Failed to read notes from file {0} {1}", filePath, e);
            }

            // Returned for a missing file and for any read error alike.
            return "";
        }
        #endregion

        #region Private

        private const string NotesFileName = "Notes.xml";

        private readonly SeverityTraceSource captionSet = new SeverityTraceSource("NotesHelper", SourceLevels.Warning);

        #endregion
    }
}
