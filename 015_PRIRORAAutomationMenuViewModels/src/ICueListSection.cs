/*
 * Defines a cue list section that can be selected or bypassed, with property-change notification
 * and a separate event for each flag.
 */
using System;
using System.ComponentModel;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public interface ICueListSection : INotifyPropertyChanged
    {
        bool IsSelected { get; set; }
        bool IsBypassed { get; set; }

        event EventHandler IsSelectedChanged;
        event EventHandler IsBypassedChanged;
    }
}
