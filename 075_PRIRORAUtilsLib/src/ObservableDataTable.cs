using System.ComponentModel;
using System.Data;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     A data table that views bind to; its rows and columns are those of <see cref="DataTable"/>, whose default
    ///     view tells the bound views of each change.
    /// </summary>
    [DesignerCategory("Code")]
    public class ObservableDataTable : DataTable
    {
    }
}
