using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PRIRORA.CmdInterp.Csv
{
    /// <summary>
    /// Lets a listing command write its results to a CSV file instead of the console.
    /// </summary>
    public static class CsvExtensions
    {
        /// <summary>
        /// Add to a command's arguments; when the user gives it, the results go to that file
        /// </summary>
        public static readonly Argument FilePathArgument =
            new SwitchValueArgument( 'c', "csv", "Write the results to this CSV file instead of the console." );

        /// <summary>
        /// Writes one line per item, one column per public property of <typeparamref name="T"/>,
        /// to the file the user named in <see cref="FilePathArgument"/>.
        /// </summary>
        /// <returns>false when the user named no file, so the caller prints the results itself</returns>
        public static bool TryExportToCsvFile<T>( this IEnumerable<T> items, UserArgumentValues args )
        {
            string path;
            if( !args.GetValueForArgument( FilePathArgument.Name, out path ) )
                return false;

            var properties = typeof( T ).GetProperties( BindingFlags.Public | BindingFlags.Instance )
                                        .Where( property => property.CanRead && property.GetIndexParameters().Length == 0 )
                                        .ToArray();
            var lines = new List<string> { string.Join( ",", properties.Select( property => Quote( property.Name ) ) ) };
            lines.AddRange( items.Select( item => string.Join( ",", properties.Select( property => Quote( Convert.ToString( property.GetValue( item ) ) ) ) ) ) );
            File.WriteAllLines( path, lines );

            Console.WriteLine( "{0} results written to {1}", lines.Count - 1, path );
            return true;
        }

        static string Quote( string field )
        {
            field = field ?? string.Empty;
            return field.IndexOfAny( new[] { ',', '"', '\r', '\n' } ) < 0 ? field : "\"" + field.Replace( "\"", "\"\"" ) + "\"";
        }
    }
}
