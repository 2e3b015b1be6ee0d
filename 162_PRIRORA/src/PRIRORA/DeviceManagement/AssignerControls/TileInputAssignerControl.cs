using System;

using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This is an abstract assigner control which can receive inputs from a given TileInput
    /// object.  By using a class which extends this one, which registers with the TileInput
    /// object, the extended class can use HandleEvent to retreive input events as they arrive.
    /// </summary>
    public abstract class TileInputAssignerControl : AssignerControl, IHandlesTileInput
    {
        protected readonly TileInput m_tileInput;

        /// <summary>
        /// A null tileInput is allowed. The control is then built without registering for input
        /// events.
        /// </summary>
        protected TileInputAssignerControl(String name, AssignerRegularity regularity, int regular, int index, TileInput tileInput) : base(name, regularity, regular, index)
        {
            m_tileInput = tileInput;
            if (m_tileInput == null)
            {
                return;
            }

            // Registers this control with the tile input so input events reach HandleEvent.
            m_tileInput.SetTileInputHandler(this);
        }

        /// <summary>
        /// override to use i as GPIO bits
        /// </summary>
        /// <param name="i"></param>
        public virtual void HandleEvent(int i) { }
    }
}
