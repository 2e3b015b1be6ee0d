namespace PRIRORA.ProjectLib
{
    /// <summary> A work element error arguments. </summary>
    public class WorkElementErrorEventArgs : WorkElementStatusChangeEventArgs
    {
        private string userErrorMessage;
        private string exceptionTrace;

        /// <summary> Constructor. </summary>
        /// <param name="sourceElement"> The element whose status changed. </param>
        /// <param name="errorMessage">  Description of the work element's status. </param>
        /// <param name="exceptionTrace"> The exception trace message. </param>
        public WorkElementErrorEventArgs(WorkElement sourceElement, string errorMessage, string exceptionTrace)
            : base(sourceElement, StatusChangeEventType.Error)
        {
            UserErrorMessage = errorMessage;
            ExceptionTrace = exceptionTrace;
        }

        /// <summary> Gets a message describing the user error. </summary>
        /// <value> A message describing the user error. </value>
        public string UserErrorMessage
        {
            get { return userErrorMessage; }
            private set { userErrorMessage = value; }
        }

        /// <summary> Gets the exception trace message. </summary>
        /// <value> The exception trace message. </value>
        public string ExceptionTrace
        {
            get { return exceptionTrace; }
            private set { exceptionTrace = value; }
        }

        public override string ToString()
        {
            // Fields are joined with colons, so a null message or trace shows up as an empty
            // segment.
            return base.ToString() + ":" + UserErrorMessage + ":" + ExceptionTrace;
        }
    }
}
