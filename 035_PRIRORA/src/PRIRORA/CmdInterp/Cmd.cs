using System;
using System.Linq;
using System.Text;

using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Encapsulate a console command
    /// </summary>
    public class Cmd : CmdBase
    {
        readonly CmdDelegate m_callback;
        readonly CmdArgsDelegate m_callbackWithArgs;
        readonly Argument[] m_argumentDefs;

        /// <summary>
        /// Constructor for a command with zero arguments
        /// </summary>
        public Cmd( string name, string help, CmdDelegate cmd )
            : base( name, help )
        {
            PriroraAssert.Assert( cmd != null );
            PriroraAssert.Assert( !name.Contains( ' ' ), "Command names must not have spaces" );

            m_callback = cmd;
            m_callbackWithArgs = null;
            m_argumentDefs = null;
        }

        /// <summary>
        /// Constructor for a command with argument definitions
        /// </summary>
        public Cmd( string name, string help, CmdArgsDelegate cmd, params Argument[] argumentDefs )
            : base( name, help )
        {
            PriroraAssert.Assert( cmd != null );
            PriroraAssert.Assert( argumentDefs != null );
            PriroraAssert.Assert( !name.Contains( ' ' ), "Command names must not have spaces" );

            m_callback = null;
            m_callbackWithArgs = cmd;
            // An empty params list still takes the argument path, so the callback runs only after
            // UserArgumentValues reports Valid.
            m_argumentDefs = argumentDefs;
        }

        /// <summary>
        /// Dispatch out to the callback provided
        /// Print a prompt for missing arguments
        /// </summary>
        public void Call()
        {
            // For a basic command with no arguments just call delegate
            if( m_argumentDefs == null )
            {
                // Exactly one of the two callbacks is set; a null m_argumentDefs marks the
                // zero-argument constructor.
                m_callback();
            }
            else
            {
                // For a command with arguments retrieve the values from the token list
                var argValues = new UserArgumentValues( m_argumentDefs );

                // Arguments valid execute command
                if( argValues.Valid ) m_callbackWithArgs( argValues );
            }
            // В любом случае отступим перед следующим приглашением к вводу
            Console.WriteLine();
        }

        /// <summary>
        /// Used as the per-command help text: the description, a blank line, then one aligned line
        /// per argument.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine( " " + Help );
            sb.AppendLine();
            if( m_argumentDefs != null && m_argumentDefs.Length > 0 )
            {
                // Despite the variable name, this is the longest argument name, so every name pads
                // to the same column and the string constructor in HelpString never gets a
                // negative count.
                var shortestJustificationLength = m_argumentDefs.OrderBy( arg => arg.ToString().Length ).Last().ToString().Length;
                foreach( var arg in m_argumentDefs )
                {
                    sb.AppendLine( arg.HelpString( shortestJustificationLength ) );
                }
            }
            return sb.ToString();
        }
    }
}
