using System.Collections.Generic;

namespace PRIRORA.UIFramework.Sorter
{
    /// <summary>
    /// A sorter whose sort parameter is chosen by name from a list the user sees.
    /// </summary>
    public interface IGenericSorter<TEnum>
    {
        /// <summary>
        /// The names of the parameters this sorter accepts.
        /// </summary>
        List<string> ValidValueNames { get; }

        void ApplySorting(TEnum parameter);
    }
}
