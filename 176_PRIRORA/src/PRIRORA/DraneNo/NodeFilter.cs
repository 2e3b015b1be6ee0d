using System;
namespace PRIRORA.DraneNo
{

    /// <summary>
    /// Wraps a predicate over network nodes. The predicate is stored and returned as given, with no
    /// null check, and is never invoked here.
    /// </summary>
    public class NodeFilter
    {
        /// <summary>
        /// A named filter predicate.
        /// </summary>
        private readonly Predicate<DanteFacade.Browsing.NetworkNode> predicate;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="predicate">The predicate to be used when selecting nodes based on this filter.</param>
        public NodeFilter(Predicate<DanteFacade.Browsing.NetworkNode> predicate)
        {
            this.predicate = predicate;
        }

        /// <summary>
        /// The predicate to be used when selecting nodes based on this filter.
        /// </summary>
        public Predicate<DanteFacade.Browsing.NetworkNode> Predicate { get { return predicate; } }
    }
}
