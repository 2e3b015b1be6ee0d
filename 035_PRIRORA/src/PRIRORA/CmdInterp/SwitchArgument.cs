using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A flag typed as -c (several may be bundled: -abc); present or not, it carries no value.
    /// </summary>
    public class SwitchArgument : Argument
    {
        /// <param name="switchChar">The character typed after '-'</param>
        /// <param name="name">Name the command tests the switch by</param>
        /// <param name="desc">Help text, a format string for <paramref name="args"/></param>
        public SwitchArgument( char switchChar, string name, string desc, params object[] args )
            : base( name, args.Length == 0 ? desc : string.Format( desc, args ) )
        {
            SwitchChar = switchChar;
        }

        public char SwitchChar { get; }

        internal override bool ExtractArgumentValue( List<string> arguments, List<string> switches,
                                                     Dictionary<string, string> userInput )
        {
            if( switches.SwitchIsPresent( SwitchChar ) )
                userInput[Name] = string.Empty;
            return true;
        }

        public override string ToString()
        {
            return "-" + SwitchChar + " " + Name;
        }
    }
}
