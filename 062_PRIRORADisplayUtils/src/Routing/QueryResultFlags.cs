using System;

namespace PRIRORA.DisplayUtils.Routing
{
    /// <summary>
    /// These are bit flags, so results combine with bitwise OR and each new member needs an unused
    /// power of two.
    /// </summary>
    [Flags]
    public enum QueryResultFlags
    {
        /// <summary>
        /// A zero value means no flag applies. Test individual flags with a bitwise AND, not with
        /// equality.
        /// </summary>
        None = 0,
        IsOnline = 1,
        // This is a source
        IsSource = 2,
        // This is a destination
        IsDestination = 4,
        // This source is of the same type as the destination
        SubjectIsRoutable = 8,
        // This source is routed on (if IsSource) or destination is routed to (IsDestination)
        SubjectIsRouted = 16,
        // query is destination, and it has any router to it
        // query is source, and it is routed anywhere
        AnyIsRouted = 32,
        /// <summary>
        /// The children flags describe the subject's child entries rather than the subject itself.
        /// </summary>
        SubjectIsRoutedToAnyChildren = 64,
        AllChildrenRouted = 128,
        IsSelected = 256,
        IsHidden = 512,
        AllChildrenAreOnline = 1024,
        AllInRouteClientsAreLocal = 2048,
        IsComplete = 4096,
        IsRestricted = 8192
    }
}
