using System;
using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A switch followed by its value: -c value
    /// </summary>
    public class SwitchValueArgument : Argument
    {
        /// <param name="switchChar">The character typed after '-'</param>
        /// <param name="name">Name the command reads the value by</param>
        /// <param name="desc">Help text, a format string for <paramref name="args"/></param>
        public SwitchValueArgument( char switchChar, string name, string desc, params object[] args )
            : base( name, args.Length == 0 ? desc : string.Format( desc, args ) )
        {
            SwitchChar = switchChar;
        }

        public char SwitchChar { get; }

        internal override bool ExtractArgumentValue( List<string> arguments, List<string> switches,
                                                     Dictionary<string, string> userInput )
        {
            string value;
            if( switches.GetSwitchValue( SwitchChar, out value ) )
            {
                userInput[Name] = value;
                return true;
            }

            if( !switches.SwitchIsPresent( SwitchChar ) )
                return true;

            Console.WriteLine( "Switch -{0} needs a value: {1}", SwitchChar, Help );
            return false;
        }

        public override string ToString()
        {
            return "-" + SwitchChar + " <" + Name + ">";
        }
    }
}
