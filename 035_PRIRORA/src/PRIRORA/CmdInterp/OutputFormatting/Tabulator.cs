using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp.OutputFormatting
{
    /// <summary>
    /// Lays rows out as a text table under column headings, each column as wide as its widest cell.
    /// </summary>
    public class Tabulator<T> : IDisposable
    {
        const string ColumnSeparator = "  ";

        readonly ColumnDefinition<T>[] m_columns;
        readonly ColumnDefinition<T>[] m_verboseColumns;

        public Tabulator( params ColumnDefinition<T>[] columns )
            : this( columns, new ColumnDefinition<T>[0] )
        {
        }

        /// <param name="columns">Always shown</param>
        /// <param name="verboseColumns">Added after them when tabulating verbosely</param>
        public Tabulator( ColumnDefinition<T>[] columns, params ColumnDefinition<T>[] verboseColumns )
        {
            PriroraAssert.Assert( columns != null && verboseColumns != null, "Tabulator: columns must not be null!" );
            m_columns = columns;
            m_verboseColumns = verboseColumns;
        }

        public string Tabulate( IEnumerable<T> rows, bool verbose = false )
        {
            var columns = verbose ? m_columns.Concat( m_verboseColumns ).ToArray() : m_columns;
            var cells = rows.Select( row => columns.Select( column => column.GetText( row ) ).ToArray() ).ToList();
            var widths = columns.Select( ( column, i ) => cells.Select( row => row[i].Length ).DefaultIfEmpty( 0 ).Max() )
                                .Select( ( width, i ) => Math.Max( width, columns[i].Name.Length ) ).ToArray();

            var table = new StringBuilder();
            AppendLine( table, columns.Select( column => column.Name ), widths );
            AppendLine( table, widths.Select( width => new string( '-', width ) ), widths );
            foreach( var row in cells )
                AppendLine( table, row, widths );
            return table.ToString();
        }

        static void AppendLine( StringBuilder table, IEnumerable<string> cells, int[] widths )
        {
            table.AppendLine( string.Join( ColumnSeparator, cells.Select( ( cell, i ) => cell.PadRight( widths[i] ) ) ).TrimEnd() );
        }

        /// <summary>Nothing is held between calls; callers may still wrap a tabulator in a using block.</summary>
        public void Dispose()
        {
        }
    }
}
