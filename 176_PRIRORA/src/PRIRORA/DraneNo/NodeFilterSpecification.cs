using System.Collections.Generic;
using System.Linq;
namespace PRIRORA.DraneNo
{
    public class NodeFilterSpecification
    {
        /// <summary>
        /// A flat array of named filters.
        /// </summary>
        private readonly NodeFilter[] filters;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="filters">A collection of named <see cref="NodeFilter"/>s speccifying the node filters 
        /// to be used when selecting nodes.</param>
        public NodeFilterSpecification(params NodeFilter[] filters)
        {
            // ToArray copies the params array, so later changes to the caller's array do not
            // affect these filters. Passing no filters gives an empty set, and a null array throws
            // ArgumentNullException.
            this.filters = filters.ToArray();
        }

        /// <summary>
        /// The collection of named filters used when selecting nodes.
        /// </summary>
        public IEnumerable<NodeFilter> Filters { get { return filters; } }
    }
}
