using System;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Supplies Event Arguments for Redundant Environment Events.
    /// </summary>
    public class RedundantEnvironmentResourceEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are stored as given; no range check is made on the index.
        /// </summary>
        public RedundantEnvironmentResourceEventArgs(RedundancyRank environmentRedundancyRank, int index)
        {
            this.environmentRedundancyRank = environmentRedundancyRank;
            this.index = index;
        }

        /// <summary>
        /// The redundancy rank of the environment the resource belongs to.
        /// </summary>
        public RedundancyRank EnvironmentRedundancyRank { get { return environmentRedundancyRank; } }
        /// <summary>
        /// This declares which index of resource the event handler should use to tune-in with respect
        /// to the event.
        /// </summary>
        public int Index { get { return index; } }
        /// <summary>
        /// return a string representing the instance
        /// </summary>
        /// <returns>a string representing the instance</returns>
        public override string ToString()
        {
            // Example: index 2 with rank X gives "Index 2 in X IODevice environment".
            return string.Format("Index {0} in {1} IODevice environment", Index, EnvironmentRedundancyRank);
        }

        private readonly RedundancyRank environmentRedundancyRank;
        private readonly int index;

    }
}
