using System.ComponentModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// For displaying an LED value control, which can be assigned to and disabled if needed
    /// </summary>
    public interface IHasBoolLedStateAndMainColour : IBuildsAssignerControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Current LED state to display
        /// </summary>
        bool BoolLedState { get; set; }

        /// <summary>
        /// Current main colour to display for enabled LEDs
        /// </summary>
        LedColourType MainColour { get; }

        /// <summary>
        /// Whether the indicator is enabled to be interacted with
        /// </summary>
        OutputValidity OutputValid { get; }
    }
}
