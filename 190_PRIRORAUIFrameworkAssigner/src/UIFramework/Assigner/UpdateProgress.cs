namespace UIFramework.Assigner
{
    /// <summary>
    ///     Holds the state of an update.
    /// </summary>
    internal struct UpdateProgress
    {
        /// <summary>
        /// Fields default to not in progress, zero percent and a null message, which is the state
        /// the view model starts in before any progress event.
        /// </summary>
        private bool updateInProgress;
        private int progressPercentage;
        private string message;

        /// <summary>
        ///     Store the update state in a new structure.
        /// </summary>
        /// <param name="updateInProgress">Whether an update is in progress.</param>
        /// <param name="progressPercentage">The progress percentage.</param>
        /// <param name="message">The update message.</param>
        public UpdateProgress(bool updateInProgress,
                              int progressPercentage,
                              string message)
            : this()
        {
            UpdateInProgress = updateInProgress;
            ProgressPercentage = progressPercentage;
            Message = message;
        }

        /// <summary>
        ///     Get a value indicating whether an update is in progress.
        /// </summary>
        public bool UpdateInProgress
        {
            get
            {
                return updateInProgress;
            }
            private set
            {
                updateInProgress = value;
            }
        }

        /// <summary>
        ///     Get the progress percentage.
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                return progressPercentage;
            }
            private set
            {
                progressPercentage = value;
            }
        }

        /// <summary>
        ///     Get the update message.
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
            private set
            {
                message = value;
            }
        }
    }
}
