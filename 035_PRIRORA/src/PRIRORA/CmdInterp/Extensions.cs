using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    internal static class Extensions
    {
        /// <summary>
        /// Predicate that selects switches with no value
        /// </summary>
        internal static IEnumerable<string> WithoutValue( this IEnumerable<string> switches )
            => switches.Where( s => s.Length < 2 || s[1] != ' ' );

        /// <summary>
        /// Predicate that selects switches with values
        /// </summary>
        internal static IEnumerable<string> WithValue( this IEnumerable<string> switches )
            => switches.Where( s => s.Length > 2 && s[1] == ' ' );

        /// <summary>
        /// The capital letters of a name: "DataLogging" gives "DL"
        /// </summary>
        internal static string JustUpper( this string name )
            => new string( name.Where( char.IsUpper ).ToArray() );

        /// <summary>
        /// Test if a switch is present
        /// </summary>
        internal static bool SwitchIsPresent( this IEnumerable<string> switches, char switchFlag )
        {
            PriroraAssert.Assert( switches != null, "Extensions.SwitchIsPresent: switches must not be null!" );
            var enumerable = switches.ToArray();
            // A value-free token matches if any of its chars is the flag, so bundled flags like
            // "abc" count each char.
            return WithoutValue( enumerable ).Any( s => s.Any( c => c == switchFlag ) ) ||
                   WithValue( enumerable ).Any( s => s[0] == switchFlag );
        }

        /// <summary>
        /// Return a switch's value
        /// </summary>
        internal static bool GetSwitchValue( this IEnumerable<string> switches, char switchFlag, out string value )
        {
            PriroraAssert.Assert( switches != null, "Extensions.GetSwitchValue: switches must not be null!" );
            var values = WithValue( switches ).Where( s => s[0] == switchFlag ).ToArray();

            if( values.Length == 0 )
            {
                // Not found
                value = null;
                return false;
            }

            // Match - only with a value
            // Note - switchFlag + value must be greater than 1 chars
            value = values[0].Substring( 2 ).Trim();
            return true;
        }
    }
}
