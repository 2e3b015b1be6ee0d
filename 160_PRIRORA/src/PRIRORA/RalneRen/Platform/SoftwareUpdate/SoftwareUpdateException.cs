using System;

namespace PRIRORA.RalneRen.Platform.SoftwareUpdate
{
    /// <summary>
    /// Exception for use by the software update class.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SoftwareUpdateException : Exception
    {
        /// <summary>
        /// Thrown for expected update failures. The update thread shows the message in the progress
        /// popup.
        /// </summary>
        public SoftwareUpdateException(string message)
            : base(message) {}

        public SoftwareUpdateException() {}

        public SoftwareUpdateException(string message, Exception inner)
            : base(message, inner) {}
    }
}
