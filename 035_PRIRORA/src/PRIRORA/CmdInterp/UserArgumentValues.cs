using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// The values the user typed after a command, read from the interpreter's line against the
    /// command's argument definitions and looked up by argument name.
    /// </summary>
    public class UserArgumentValues
    {
        readonly Dictionary<string, string> m_userInput = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Reads the rest of the interpreter's line: tokens starting with '-' (and not a number) are
        /// switches, a switch of a <see cref="SwitchValueArgument"/> takes the next token as its
        /// value, every other token is a positional argument, taken by the definitions in order.
        /// </summary>
        internal UserArgumentValues( Argument[] argumentDefs )
        {
            PriroraAssert.Assert( argumentDefs != null, "UserArgumentValues: argumentDefs must not be null!" );
            var valueSwitches = new HashSet<char>( argumentDefs.OfType<SwitchValueArgument>().Select( arg => arg.SwitchChar ) );
            var interp = Singleton<Interp>.Instance;
            var arguments = new List<string>();
            var switches = new List<string>();

            while( !interp.EndOfLine() )
            {
                var token = interp.GetToken();
                double number;
                if( token.Length < 2 || token[0] != '-' ||
                    double.TryParse( token, NumberStyles.Float, CultureInfo.InvariantCulture, out number ) )
                {
                    arguments.Add( token );
                    continue;
                }

                var flags = token.Substring( 1 );
                if( flags.Length == 1 && valueSwitches.Contains( flags[0] ) && !interp.EndOfLine() )
                    flags += " " + interp.GetToken();
                switches.Add( flags );
            }

            Valid = true;
            foreach( var argumentDef in argumentDefs )
                Valid &= argumentDef.ExtractArgumentValue( arguments, switches, m_userInput );
        }

        /// <summary>
        /// False when an argument was missing or malformed; the command is then not run.
        /// </summary>
        public bool Valid { get; }

        /// <summary>
        /// How many of the defined arguments the user supplied
        /// </summary>
        public int SuppliedCount => m_userInput.Count;

        public bool ArgumentIsPresent( string argumentName )
        {
            return m_userInput.ContainsKey( argumentName );
        }

        public bool GetValueForArgument( string argumentName, out string value )
        {
            return m_userInput.TryGetValue( argumentName, out value );
        }

        public bool GetStringValueForArgument( string argumentName, out string value )
        {
            return GetValueForArgument( argumentName, out value );
        }

        public bool GetInt32ValueForArgument( string argumentName, out int value )
        {
            return Parse( argumentName, ( string s, out int v ) => int.TryParse( s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v ), out value );
        }

        public bool GetUInt32ValueForArgument( string argumentName, out uint value )
        {
            return Parse( argumentName, ( string s, out uint v ) => uint.TryParse( s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v ), out value );
        }

        public bool GetUshortValueForArgument( string argumentName, out ushort value )
        {
            return Parse( argumentName, ( string s, out ushort v ) => ushort.TryParse( s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v ), out value );
        }

        public bool GetDecimalByteValueForArgument( string argumentName, out byte value )
        {
            return Parse( argumentName, ( string s, out byte v ) => byte.TryParse( s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v ), out value );
        }

        public bool GetDoubleValueForArgument( string argumentName, out double value )
        {
            return Parse( argumentName, ( string s, out double v ) => double.TryParse( s, NumberStyles.Float, CultureInfo.InvariantCulture, out v ), out value );
        }

        public bool GetBoolValueForArgument( string argumentName, out bool value )
        {
            return Parse( argumentName, TryParseBool, out value );
        }

        /// <summary>
        /// The value by the enum entry's name (any case) or number
        /// </summary>
        public bool GetEnumValueForArgument<TEnum>( string argumentName, out TEnum value ) where TEnum : struct
        {
            return Parse( argumentName, ( string s, out TEnum v ) => Enum.TryParse( s, true, out v ), out value );
        }

        /// <summary>
        /// true/false, t/f, yes/no, y/n, on/off, 1/0 in any case
        /// </summary>
        internal static bool TryParseBool( string text, out bool value )
        {
            switch( text.ToLowerInvariant() )
            {
                case "true": case "t": case "yes": case "y": case "on": case "1":
                    value = true;
                    return true;
                case "false": case "f": case "no": case "n": case "off": case "0":
                    value = false;
                    return true;
                default:
                    value = false;
                    return false;
            }
        }

        delegate bool TryParser<T>( string text, out T value );

        /// <summary>
        /// A present value that does not parse is reported and counts as absent.
        /// </summary>
        bool Parse<T>( string argumentName, TryParser<T> tryParse, out T value )
        {
            value = default( T );
            string text;
            if( !m_userInput.TryGetValue( argumentName, out text ) )
                return false;
            if( tryParse( text, out value ) )
                return true;

            Console.WriteLine( "Argument {0}: '{1}' is not a valid {2}", argumentName, text, typeof( T ).Name );
            return false;
        }
    }
}
