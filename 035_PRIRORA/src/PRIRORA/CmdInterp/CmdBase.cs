using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Base class for CmdInterps commands and directories
    /// </summary>
    public abstract class CmdBase
    {
        protected CmdBase( string name, string help )
        {
            PriroraAssert.Assert( !string.IsNullOrEmpty( name ), "CmdBase: name must not be null!" );
            PriroraAssert.Assert( !string.IsNullOrEmpty( help ), "CmdBase: help must not be null!" );

            Name = name;
            Help = help;
        }

        public string Name { get; }
        /// <summary>
        /// Settable so FindOrAddLevel can replace the help text of an existing level.
        /// </summary>
        public string Help { get; set; }
        /// <summary>
        /// Строка справки о команде: имя, выравнивание и описание
        /// </summary>
        public virtual string HelpString( int justification )
        {
            // Throws if justification is shorter than Name, so the caller must pass at least the
            // longest name being listed.
            var justificationSpaces = new string( ' ', justification - Name.Length );

            return " " + Name + justificationSpaces + "\t" + Help;
        }
    }
}
