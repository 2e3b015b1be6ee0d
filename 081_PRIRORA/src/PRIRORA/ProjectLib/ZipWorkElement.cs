/*
 * A child work element that either packs a directory into a zip file or unpacks a zip file into a
 * directory, depending on the mode given at construction. Before each failure check it sets
 * UserErrorMessage, so the message carries into the error handling of WorkElement.Run. On success
 * it appends a ZipOperationLogData entry to FeedbackData that records the paths, the time and the
 * direction.
 */
using System;
using System.IO;
using PRIRORA.TalbeVik.Platform.FileSystem;

namespace PRIRORA.ProjectLib
{
    public enum ZipMode
    {
        Compress,
        Uncompress
    }

    public class ZipWorkElement : WorkElement
    {
        #region Private Fields
        private readonly string _zipFilePath;
        private readonly string _dirPath;
        private readonly ZipMode _mode;
        private string _zipComment;
        #endregion

        /// <summary>
        /// The only constructor takes a parent, so this element always joins an existing work tree.
        /// </summary>
        public ZipWorkElement(WorkElement parentElement, string description, string zipFilePath, string directoryPath, ZipMode mode)
            : base(parentElement, description)
        {
            _zipFilePath = zipFilePath;
            _dirPath = directoryPath;
            _mode = mode;
        }

        public string ZipComment
        {
            get { return _zipComment; }
            set { _zipComment = value; }
        }

        protected override void DoTheWork()
        {
            // Any mode other than Compress unpacks.
            switch (_mode)
            {
                case ZipMode.Compress:
                    DoCompress();
                    break;
                default:
                    DoUncompress();
                    break;
            }
        }

        private void DoUncompress()
        {
            if (!File.Exists(_zipFilePath))
            {
                UserErrorMessage = string.Format("Cannot find the file '{0}'.", Path.GetFileName(_zipFilePath));
                throw new FileNotFoundException("There is no archive for UnZipping");
            }
            // Server.CleanTempDir is called on the target before the existence check, so the
            // directory must still exist after that call or unpacking fails.
            Server.CleanTempDir(_dirPath);

            if (!Directory.Exists(_dirPath))
            {
                UserErrorMessage = string.Format("Cannot unpack file '{0}'.", Path.GetFileName(_zipFilePath));
                throw new DirectoryNotFoundException("There is no directory: " + _dirPath);
            }

            FileSystemFuncs.UnZip(_zipFilePath, _dirPath);

            FeedbackData.Add(new ZipOperationLogData()
            {
                ZipFilePath = _zipFilePath,
                ZipDirPath = _dirPath,
                ModificationTime = DateTime.Now,
                Decompress = true
            });
        }

        private void DoCompress()
        {
            if (!Directory.Exists(_dirPath))
            {
                UserErrorMessage = string.Format("Cannot create the archive for '{0}'.", Path.GetFileName(_zipFilePath));
                throw new DirectoryNotFoundException("There is no directory: " + _dirPath);
            }

            // ZipComment must be set before Run for it to be included in the archive.
            FileSystemFuncs.Zip(_zipFilePath, _dirPath, this.ZipComment);

            FeedbackData.Add(new ZipOperationLogData()
            {
                ZipFilePath = _zipFilePath,
                ZipDirPath = _dirPath,
                ModificationTime = DateTime.Now,
                Decompress = false
            });
        }
    }
}
