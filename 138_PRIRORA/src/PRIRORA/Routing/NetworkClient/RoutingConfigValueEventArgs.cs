using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;

namespace PRIRORA.Routing.NetworkClient
{
    /// <summary>
    /// Configuration parameters used to access a route.
    /// </summary>
    public class RoutingConfigValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Subjects stays null until set; handlers must allow for a null collection.
        /// </summary>
        public RoutingConfigValueEventArgs() {}
        #region Properties
        /// <summary>
        /// Gets or sets the routing subjects.
        /// </summary>
        public SubjectCollection Subjects { get; set; }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the arguments.
        /// </summary>
        /// <returns>
        /// The copied arguments.
        /// </returns>
        public override object Clone()
        {
            // The base clone copies this object's fields, so the subject collection is replaced
            // with a deep copy to keep the clone from sharing it.
            var clone = (RoutingConfigValueEventArgs)base.Clone();
            var subjects = this.Subjects;
            // A null collection stays null in the clone.
            if (subjects != null)
            {
                clone.Subjects = (SubjectCollection)subjects.DeepClone();
            }

            return clone;
        }
        #endregion
    }
}
