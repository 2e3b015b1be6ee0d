using System;

using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp.OutputFormatting
{
    /// <summary>
    /// One column of a <see cref="Tabulator{T}"/>: its heading and how a row's cell is read.
    /// </summary>
    public class ColumnDefinition<T>
    {
        /// <summary>
        /// Reads the value shown in this column for one row
        /// </summary>
        public delegate object SelectValue( T item );

        readonly SelectValue m_selectValue;

        public ColumnDefinition( string name, SelectValue selectValue )
        {
            PriroraAssert.Assert( name != null, "ColumnDefinition: name must not be null!" );
            PriroraAssert.Assert( selectValue != null, "ColumnDefinition: selectValue must not be null!" );
            Name = name;
            m_selectValue = selectValue;
        }

        public string Name { get; }

        /// <summary>
        /// A column whose value is read from an intermediate object of the row; when that object
        /// is null the cell shows <paramref name="valueIfNull"/>.
        /// </summary>
        public static ColumnDefinition<T> Build<TIntermediate>( string name,
                                                                Func<T, TIntermediate> selectIntermediate,
                                                                Func<TIntermediate, object> selectValue,
                                                                object valueIfNull = null )
        {
            return new ColumnDefinition<T>( name, item =>
            {
                var intermediate = selectIntermediate( item );
                return intermediate == null ? valueIfNull : selectValue( intermediate );
            } );
        }

        /// <summary>
        /// The cell text of one row
        /// </summary>
        internal string GetText( T item )
        {
            return m_selectValue( item )?.ToString() ?? string.Empty;
        }
    }
}
