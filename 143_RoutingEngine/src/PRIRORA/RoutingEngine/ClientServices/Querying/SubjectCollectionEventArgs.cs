using System;

using PRIRORA.Routing.Remote;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    /// <summary>
    /// Event argument that contains the subjectCollection for a particular 
    /// query by the rich client.
    /// </summary>
    public class SubjectCollectionEventArgs : EventArgs
    {
        /// <summary>
        /// Stores whatever collection is passed in, null included; there is no check and no copy.
        /// </summary>
        private SubjectCollection subjects;

        /// <summary>
        /// Constructs a new SubjectCollectionEventArgs
        /// </summary>
        /// <param name="subjects">The full subject collection for a view</param>
        public SubjectCollectionEventArgs(SubjectCollection subjects)
        {
            // The setter is private, so the collection reference cannot be swapped after
            // construction.
            this.Subjects = subjects;
        }

        /// <summary>
        /// Gets the available subjects for a particular request.
        /// </summary>
        public SubjectCollection Subjects
        {
            get { return subjects; }
            private set { subjects = value; }
        }
    }
}   
