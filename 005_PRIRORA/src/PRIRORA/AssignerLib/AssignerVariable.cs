/*
 * Keeps a static registry of assigner variables and registers a "Show" diagnostics command under
 * the ASSigner command level, which prints each registered variable through its abstract Show
 * method. The static constructor does this registration once, before the type is first used.
 */
using System;
using System.Collections.Generic;


using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;

namespace PRIRORA.AssignerLib
{
  public abstract class AssignerVariable
  {
    protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "AssignerVariable" );

    private static readonly List<AssignerVariable> s_AllVariables = new List<AssignerVariable>();

    protected static readonly Dictionary<string, AssignerFunction> s_assignerFunctions = new Dictionary<string, AssignerFunction>();

    static AssignerVariable()
    {
      CmdLevel cmdLevel = new CmdLevel( "AssignerVariable", "Assigner Variable Diagnostics" );
      cmdLevel.AddCmd( new Cmd( "Show", "Show all assigner variables", new CmdDelegate( ShowAllVariables ) ) );
      Singleton<Interp>.Instance.FindOrAddLevel( "ASSigner" ).AddCmd( cmdLevel );
    }

    /// <summary>
    /// Subclasses must call this themselves; a variable never added here is left out of the Show
    /// listing.
    /// </summary>
    protected static void AddToList( AssignerVariable variable )
    {
      s_AllVariables.Add( variable );
    }

    private static void ShowAllVariables()
    {
      Console.WriteLine( "Showing all assigner variables:" );
      foreach ( AssignerVariable var in s_AllVariables )
      {
        Console.WriteLine();
        var.Show( "  " );
      }
    }

    protected abstract void Show( string preamble );
  }
}
