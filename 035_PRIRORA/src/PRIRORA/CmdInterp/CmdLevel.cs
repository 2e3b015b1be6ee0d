using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.UtilsLib;
// ReSharper disable AccessToModifiedClosure

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Наборы команд. Пример: Navigate, Navigate Encoder Calibrate, DataLogging ...
    /// </summary>
    public class CmdLevel : CmdBase
    {
        public const string HelpCommandName = "Help";
        public const string QuitCommandName = "Quit";

        public CmdLevel( string name, string help )
            : this( name, help, true )
        {
        }

        /// <summary>
        /// Names are unique ignoring case: "help" and "Help" collide, and lookups match either
        /// spelling.
        /// </summary>
        readonly Dictionary<string, CmdBase> m_cmdMap = new Dictionary<string, CmdBase>( new CaseInsensitiveStringComparer() );

        /// <summary>
        /// Create a new directory level
        /// </summary>
        /// <param name="name">Name to navigate to this level</param>
        /// <param name="help">Help description</param>
        /// <param name="addQuit">Add the Quit command?</param>
        public CmdLevel( string name, string help, bool addQuit )
            : base( name, help )
        {
            // Help is added first and Quit only when asked, so a root level can omit Quit; both
            // are protected by RemoveCmd.
            AddCmd( new Cmd( HelpCommandName, "Show help for commands at this level", HelpCmd ) );
            if( addQuit )
                AddCmd( new Cmd( QuitCommandName, "Return to the level below", QuitCmd ) );
        }

        private static bool IsUtilCommand( CmdBase cmd )
        {
            PriroraAssert.Assert( cmd != null, "CmdLevel.IsUtilCommand: cmd must not be null!" );
            var cmdName = cmd.Name;
            // Ordinal comparison, so only the exact spellings of the constants count as utility
            // commands here.
            return cmdName == HelpCommandName || cmdName == QuitCommandName;
        }

        /// <summary>
        /// Ссылка на родительский раздел
        /// </summary>
        public CmdLevel LastLevel { get; set; }

        /// <summary>
        /// All the commands in the current level
        /// </summary>
        IEnumerable<string> CommandNames
        {
            // The lock covers only fetching the key collection, not enumeration; callers iterate
            // it while still holding m_cmdMap.
            get { lock( m_cmdMap ) { return m_cmdMap.Keys; } }
        }

        /// <summary>
        /// Add command or directory to the current level
        /// </summary>
        public CmdLevel AddCmd( CmdBase newCmd )
        {
            PriroraAssert.Assert( newCmd != null, "CmdLevel.AddCmd: newCmd must not be null!" );

            try
            {
                // Dictionary.Add throws on a duplicate name (case-insensitive); the error is
                // traced and rethrown only when unhandled exceptions are set to terminate the
                // process.
                lock( m_cmdMap )
                    m_cmdMap.Add( newCmd.Name, newCmd );
            }
            catch( Exception ex )
            {
                Singleton<Interp>.Instance.Trace.TraceEvent( TraceEventType.Error, 0,
                                                   "Attempt to add command with name {0} to level {1} but it already exists {2}.",
                                                   newCmd.Name, Name, ex );
                if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                    throw;
            }

            // Returns this so calls can be chained.
            return this;
        }


        /// <summary>
        /// Удалить один из доступных вариантов команд
        /// </summary>
        /// <param name="cmd">Команда, удаление которой мы запланировали</param>
        public bool RemoveCmd( CmdBase cmd )
        {
            PriroraAssert.Assert( cmd != null, "CmdLevel.RemoveCmd: cmd can not be null!" );
            // Help and Quit are always present, so removing them is rejected before touching the
            // map.
            if( IsUtilCommand( cmd ) )
                throw new InvalidOperationException( cmd.Name +
                                                     " command can not be removed from any level." );

            lock( m_cmdMap )
            {
                return m_cmdMap.Remove( cmd.Name );
            }
        }

        /// <summary>
        /// Add or retreive a directory of commands
        /// </summary>
        /// <param name="levelName">Name of the sub-directory</param>
        /// <param name="help">When adding a new directory, its provided help text</param>
        public CmdLevel FindOrAddLevel( string levelName, string help = null )
        {
            PriroraAssert.Assert( !string.IsNullOrWhiteSpace( levelName ), "CmdLevel.FindOrAddLevel: level name must not be null or white space!" );
            CmdLevel result;

            lock( m_cmdMap )
            {
                // FindCmd also matches by capitals, so a short abbreviation can return an existing
                // level instead of creating a new one.
                var cmd = FindCmd( levelName );
                if( cmd != null )
                {
                    result = cmd as CmdLevel;
                    // Name clash with existing non-directory command
                    if( result == null )
                    {
                        Console.WriteLine( "FindOrAddLevel: Command with same name as level {0}", levelName );
                        // On a clash with a plain command, the new level is named with the current
                        // time, not levelName, so it cannot collide with the existing entry.
                        AddCmd( result = new CmdLevel( DateTime.Now.ToString(CultureInfo.InvariantCulture),
                                                       help ?? "Command with same name as level in FindOrAddLevel" ) );
                    }

                    // optionally update help
                    if( help != null )
                        result.Help = help;
                }
                else
                {
                    // help may be null here, so a default text is supplied to satisfy the CmdBase
                    // non-empty check.
                    AddCmd( result = new CmdLevel( levelName, help ?? "No help specified by FindOrAddLevel" ) );
                }
            }

            return result;
        }


        /// <summary>
        /// Поиск команды в списке по правилам доступности
        /// </summary>
        public CmdBase FindCmd( string cmdName )
        {
            // Lookup order: exact case-insensitive name first, then a name whose capital letters
            // equal the input. Example: "dl" becomes "DL" and matches "DataLogging".
            PriroraAssert.Assert( cmdName != null, "CmdLevel.FindCmd: cmdName must not be null!" );
            CmdBase result;

            lock( m_cmdMap )
            {
                // Exact match against all commands
                if( m_cmdMap.TryGetValue( cmdName, out result ) )
                    return result;

                // Match against the capital letters of the command names
                var cmdToFindUpper = cmdName.ToUpperInvariant();
                foreach( var name in CommandNames )
                {
                    var justUpper = name.JustUpper();
                    // The first name in dictionary order wins if several names share the same
                    // capitals.
                    if( !string.Equals( cmdToFindUpper, justUpper, StringComparison.Ordinal ) ) continue;
                    result = m_cmdMap[name];
                    break;
                }
            }

            return result;
        }

        public override string ToString()
        {
            return Help;
        }

        #region Utility commands

        private class CaseInsensitiveStringComparer : IEqualityComparer<string>
        {
            public bool Equals( string x, string y )
            {
                return string.Equals( x, y, StringComparison.OrdinalIgnoreCase );
            }

            public int GetHashCode( string obj )
            {
                // Hash on the upper-cased string so strings equal under OrdinalIgnoreCase land in
                // the same bucket.
                return obj.ToUpper( CultureInfo.InvariantCulture ).GetHashCode();
            }
        }

        /// <summary>
        /// Список доступных для активации команд
        /// </summary>
        void HelpCmd()
        // Example:
        //   >Help          // prints help for the current level
        //   >Help MyApp    // Prints help for command or level "MyApp"
        {
            Console.WriteLine();
            lock( m_cmdMap )
            {
                // Help is added in the constructor, so this only applies if the map is somehow
                // emptied.
                if( m_cmdMap.Count == 0 )
                {
                    return;
                }

                // An extra token after Help asks for help on one command or level, which prints
                // via its ToString.
                if( !Singleton<Interp>.Instance.EndOfLine() )
                {
                    // Конкретная справка по дополнительному аргументу команды HELP
                    var cmdName = Singleton<Interp>.Instance.GetToken();

                    var cmd = FindCmd( cmdName );
                    if( cmd != null )
                        Console.WriteLine( cmd );
                    else
                        Console.WriteLine( "Unknown command or level '{0}'", cmdName );
                    return;
                }

                // Формирование списка самоописаний и локализация позиции выравнивания
                var longestLength = m_cmdMap.Values.OrderBy( cmd => cmd.Name.Length ).Last().Name.Length;
                // Help and Quit are printed first, then a blank line, then the remaining commands
                // in natural name order, all padded to the longest name.
                Action<IEnumerable<CmdBase>> printElderAsIs = levelCmds =>
                {
                    foreach( var cmd in levelCmds )
                        Console.WriteLine( cmd.HelpString( longestLength ) );
                };

                // Вывод списка 
                var cmds = m_cmdMap.Values.OrderBy( cmd => cmd.Name, NaturalSortComparer.Ascending ).ToArray();
                var utilCmds = cmds.Where( IsUtilCommand ).ToArray();
                printElderAsIs( utilCmds );

                Console.WriteLine();
                printElderAsIs( cmds.Except( utilCmds ) );
            }
        }

        void QuitCmd()
        // The Quit command drops to the next directory level up.
        {
            // At the root LastLevel is null, so Quit does nothing there.
            if( LastLevel != null )
                Singleton<Interp>.Instance.CurrentLevel = LastLevel;
        }

        #endregion
    }
}
