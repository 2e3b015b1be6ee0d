using System;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Exception class for Command processing
    /// </summary>
    [Serializable]
    public class ProjectCommandException : Exception
    {
        /// <summary>
        /// Exception constructor with an inner exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public ProjectCommandException(string message, Exception innerException) : base(message, innerException){}

        /// <summary>
        /// Exception constructor
        /// </summary>
        /// <param name="message">Exception message explaining the exception</param>
        public ProjectCommandException(string message) : base(message){}
    }
}
