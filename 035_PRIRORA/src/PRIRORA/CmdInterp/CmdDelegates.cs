namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Callback of a command with no arguments
    /// </summary>
    public delegate void CmdDelegate();

    /// <summary>
    /// Callback of a command with argument definitions, given the values the user typed
    /// </summary>
    public delegate void CmdArgsDelegate( UserArgumentValues args );
}
