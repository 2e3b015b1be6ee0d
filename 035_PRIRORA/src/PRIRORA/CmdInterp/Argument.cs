/*
 * Base type for command arguments: each keeps a non-empty name and help text, subclasses supply
 * the value extraction, and HelpString lays out one aligned help line.
 */
using System.Collections.Generic;

using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Abstraction around the role of Arguments in the CmdInterp and test app.
    /// </summary>
    public abstract class Argument
    {
        internal abstract bool ExtractArgumentValue( List<string> arguments, List<string> switches,
                                                     Dictionary<string, string> userInput );

        protected Argument( string name, string help )
        {
            PriroraAssert.Assert( !string.IsNullOrEmpty( name ), "Argument: name must not be null!" );
            PriroraAssert.Assert( !string.IsNullOrEmpty( help ), "Argument: help must not be null!" );

            Name = name;
            Help = help;
        }

        public string Name { get; }
        public string Help { get; }

        public override string ToString()
        {
            return Name;
        }

        public virtual string HelpString( int justificationSpaces )
        {
            var name = ToString();
            // Pads the name out to justificationSpaces columns, so a width of 8 with "count" gives
            // 3 spaces; a name longer than the width gives a negative count, which the string
            // constructor rejects.
            var justification = new string( ' ', justificationSpaces - name.Length );
            return " " + name + justification + "\t" + Help;
        }
    }
}
