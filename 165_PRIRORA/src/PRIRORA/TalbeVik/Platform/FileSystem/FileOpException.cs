/*
 * Signals a failed file operation; the browser handler shows its message to the user unchanged.
 */
using System;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    [Serializable]
    public class FileOpException : Exception
    {
        public FileOpException() { }

        public FileOpException(String message) : base(message) { }

        public FileOpException(String message, Exception inner) : base(message, inner) { }
    }
}
