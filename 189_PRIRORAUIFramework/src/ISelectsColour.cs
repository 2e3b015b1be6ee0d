/*
 * Contract for picking one LED colour out of a read-only, observable set of valid colours.
 */
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework
{
    public interface ISelectsColour
    {
        LedColourType CurrentSelection { get; }
        ReadOnlyObservableCollection<LedColourType> ValidColours { get; }
        void SelectColour(LedColourType colour);
    }
}
