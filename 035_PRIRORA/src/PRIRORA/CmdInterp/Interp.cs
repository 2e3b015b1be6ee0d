using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// The command interpreter behind a program's console and telnet prompt: reads lines from
    /// Console.In, finds the first word in the current level and runs it. A level navigates into
    /// it (or runs the rest of the line inside it); a command reads its arguments from the rest of
    /// the line through GetToken, GetInt... or its argument definitions.
    /// </summary>
    public class Interp
    {
        readonly CmdLevel m_rootLevel;
        TextWriter m_writer = Console.Out;
        string m_line = string.Empty;
        int m_position;

        Interp()
        {
            Trace = new SeverityTraceSource( nameof( Interp ) );
            m_rootLevel = new CmdLevel( "Root", "Commands of this program", false );
            CurrentLevel = m_rootLevel;
        }

        public static Interp Instance => Singleton<Interp>.Instance;

        public SeverityTraceSource Trace { get; }

        /// <summary>
        /// The level the next typed command is looked up in
        /// </summary>
        public CmdLevel CurrentLevel { get; set; }

        /// <summary>
        /// The prompt at the root level; a sub-level's prompt adds its path
        /// </summary>
        public string RootPrompt { get; set; } = string.Empty;

        /// <summary>
        /// Where the prompt and the interpreter's own messages go
        /// </summary>
        public void SetWriter( TextWriter writer )
        {
            PriroraAssert.Assert( writer != null, "Interp.SetWriter: writer must not be null!" );
            m_writer = writer;
        }

        /// <summary>
        /// Add a command or level to the root level
        /// </summary>
        public CmdLevel AddCmd( CmdBase newCmd )
        {
            return m_rootLevel.AddCmd( newCmd );
        }

        /// <summary>
        /// Add or retrieve a level of the root level
        /// </summary>
        public CmdLevel FindOrAddLevel( string levelName, string help = null )
        {
            return m_rootLevel.FindOrAddLevel( levelName, help );
        }

        /// <summary>
        /// Runs the commands of a batch file named after <paramref name="batchSwitch"/> on the
        /// command line, then reads and runs lines from Console.In until it ends.
        /// </summary>
        public void CmdInterpLoop( string[] commandLineArgs, string batchSwitch )
        {
            if( commandLineArgs != null && batchSwitch != null )
            {
                var index = Array.FindIndex( commandLineArgs, arg => string.Equals( arg, batchSwitch, StringComparison.OrdinalIgnoreCase ) );
                if( index >= 0 && index + 1 < commandLineArgs.Length )
                    foreach( var line in File.ReadAllLines( commandLineArgs[index + 1] ) )
                        Execute( line );
            }

            while( true )
            {
                m_writer.Write( Prompt );
                var line = Console.In.ReadLine();
                if( line == null )
                    return;
                Execute( line );
            }
        }

        /// <summary>
        /// Is the rest of the current line empty?
        /// </summary>
        public bool EndOfLine()
        {
            SkipSpaces();
            return m_position >= m_line.Length;
        }

        /// <summary>
        /// The next word of the current line ("double quotes" keep spaces); empty at the end
        /// </summary>
        public string GetToken()
        {
            SkipSpaces();
            if( m_position >= m_line.Length )
                return string.Empty;

            int start;
            int end;
            if( m_line[m_position] == '"' )
            {
                start = m_position + 1;
                end = m_line.IndexOf( '"', start );
                if( end < 0 ) end = m_line.Length;
                m_position = Math.Min( end + 1, m_line.Length );
            }
            else
            {
                start = m_position;
                end = start;
                while( end < m_line.Length && !char.IsWhiteSpace( m_line[end] ) ) end++;
                m_position = end;
            }
            return m_line.Substring( start, end - start );
        }

        /// <summary>
        /// The rest of the current line as typed
        /// </summary>
        public string RestOfLine()
        {
            SkipSpaces();
            var rest = m_line.Substring( m_position ).TrimEnd();
            m_position = m_line.Length;
            return rest;
        }

        /// <summary>
        /// The next word as a number (0 when it is not one)
        /// </summary>
        public int GetInt()
        {
            var token = GetToken();
            int value;
            if( !int.TryParse( token, NumberStyles.Integer, CultureInfo.InvariantCulture, out value ) )
                m_writer.WriteLine( "'{0}' is not a number", token );
            return value;
        }

        /// <summary>
        /// The next word as true/false, t/f, yes/no, on/off, 1/0 (false when it is none)
        /// </summary>
        public bool GetBoolean()
        {
            var token = GetToken();
            bool value;
            if( !UserArgumentValues.TryParseBool( token, out value ) )
                m_writer.WriteLine( "'{0}' is not true or false", token );
            return value;
        }

        string Prompt
        {
            get
            {
                var path = new StringBuilder();
                for( var level = CurrentLevel; level != null && level != m_rootLevel; level = level.LastLevel )
                    path.Insert( 0, "\\" + level.Name );
                return RootPrompt + path + ">";
            }
        }

        void SkipSpaces()
        {
            while( m_position < m_line.Length && char.IsWhiteSpace( m_line[m_position] ) ) m_position++;
        }

        /// <summary>
        /// Run one typed line from the current level
        /// </summary>
        void Execute( string line )
        {
            m_line = line;
            m_position = 0;

            var level = CurrentLevel;
            while( !EndOfLine() )
            {
                var name = GetToken();
                var cmd = level.FindCmd( name );
                if( cmd == null )
                {
                    m_writer.WriteLine( "Unknown command '{0}'. Type {1} for the commands of this level.", name, CmdLevel.HelpCommandName );
                    return;
                }

                var subLevel = cmd as CmdLevel;
                if( subLevel != null )
                {
                    subLevel.LastLevel = level;
                    level = subLevel;
                    if( EndOfLine() )
                        CurrentLevel = subLevel;
                    continue;
                }

                try
                {
                    ( cmd as Cmd )?.Call();
                }
                catch( Exception ex )
                {
                    Trace.TraceEvent( TraceEventType.Error, 0, "Command {0} failed: {1}", cmd.Name, ex );
                    m_writer.WriteLine( "Command {0} failed: {1}", cmd.Name, ex.Message );
                }
                return;
            }
        }
    }
}
