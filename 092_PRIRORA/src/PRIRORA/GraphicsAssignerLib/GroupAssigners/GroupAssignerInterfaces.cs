/*
 * Declares an enabled or disabled state for group assignment and an event announcing when that
 * state changes.
 */
using System;
using PRIRORA.NetworkTypes;
using GraphicsAssigner;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
    public interface IHasGroupAssignmentEnableState
    {
        GroupAssignerEnableState EnableState { get; }
        event EventHandler EnableStateChanged;
    }

    public enum GroupAssignerEnableState
    {
        Enabled,
        Disabled
    }
}
