using System.Collections.Generic;

namespace PRIRORA.DisplayUtils.DataProjection
{
    /// <summary>
    /// The data points of one cell of a DataMatrix that are shown together as a group; a row of
    /// groups is flattened into the matrix's plain data.
    /// </summary>
    public interface IGroupedData : IEnumerable<object>
    {
    }
}
