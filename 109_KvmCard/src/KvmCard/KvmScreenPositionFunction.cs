using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace KvmCard
{
    /// <summary>
    /// Class to expose assigner function for KVM screen position
    /// Function id should match what is used in Assigner.xml
    /// </summary>
    internal class KvmScreenPositionFunction : AssignerFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KvmScreenPositionFunction"/> class.
        /// </summary>
        /// <param name="instance">The instance number</param>
        public KvmScreenPositionFunction(int instance) : base("KVM Screen Position", AssignerRegularity.General, instance, 0, DisplayAs.IntList, null, InputValidity.Min, OutputValidity.Max, DisplayUnits.Min, LedColourType.Min, true)
        {
        }

        #region IConfigurablePane Implementation

        /// <summary>
        /// Info is sent to server, no display function needed here
        /// </summary>
        /// <param name="e">The input value event args.</param>
        protected override void Input(ValueEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Method to make the XY screen position of the KVM display available to the server
        /// </summary>
        /// <param name="screenX">The screen X position</param>
        /// <param name="screenY">The screen Y position</param>
        internal void SetScreenPosition(int screenX, int screenY)
        {
            // The list is always X then Y.
            var signalArgs = new List<int> { screenX, screenY };
            SendToDisplays(new IntListValueEventArgs(signalArgs));
        }

        /// <summary>
        /// Method to make the state of the mouse cursor available to the server
        /// </summary>
        /// <param name="visible">True if cursor should be visible</param>
        internal void SetCursorVisible(bool visible)
        {
            // Visibility travels as the output validity, Max for visible and Min for hidden, not
            // as a value.
            var cursorVisible = visible ? OutputValidity.Max : OutputValidity.Min;
            SetOutputValidity(cursorVisible);
        }
    }
}
