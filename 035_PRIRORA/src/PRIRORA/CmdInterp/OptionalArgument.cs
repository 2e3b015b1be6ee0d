using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A positional argument that may be left out.
    /// </summary>
    public class OptionalArgument : Argument
    {
        /// <param name="name">Name the command reads the value by</param>
        /// <param name="desc">Help text, a format string for <paramref name="args"/></param>
        public OptionalArgument( string name, string desc, params object[] args )
            : base( name, args.Length == 0 ? desc : string.Format( desc, args ) )
        {
        }

        internal override bool ExtractArgumentValue( List<string> arguments, List<string> switches,
                                                     Dictionary<string, string> userInput )
        {
            if( arguments.Count > 0 )
            {
                userInput[Name] = arguments[0];
                arguments.RemoveAt( 0 );
            }
            return true;
        }

        public override string ToString()
        {
            return "[" + Name + "]";
        }
    }
}
