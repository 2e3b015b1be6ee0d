/*
 * Declares an internal contract that requires two read-only integer properties.
 */
namespace AssignerGroups.Debugger
{
    internal interface IconSerializer
    {
        int ResolveStream { get; }
        int HideFunction { get; }
    }
}
