using System;
using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A positional argument that must be typed; the command does not run without it.
    /// </summary>
    public class MandatoryArgument : Argument
    {
        /// <param name="name">Name the command reads the value by</param>
        /// <param name="desc">Help text, a format string for <paramref name="args"/></param>
        public MandatoryArgument( string name, string desc, params object[] args )
            : base( name, args.Length == 0 ? desc : string.Format( desc, args ) )
        {
        }

        internal override bool ExtractArgumentValue( List<string> arguments, List<string> switches,
                                                     Dictionary<string, string> userInput )
        {
            if( arguments.Count == 0 )
            {
                Console.WriteLine( "Missing argument {0}: {1}", Name, Help );
                return false;
            }

            userInput[Name] = arguments[0];
            arguments.RemoveAt( 0 );
            return true;
        }
    }
}
