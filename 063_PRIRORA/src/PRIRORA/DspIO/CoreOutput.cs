using System;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
    /// <summary>
    /// CoreOutput represents a DSP-oriented DSP audio output.
    /// </summary>
    public abstract class CoreOutput : CoreIO
    {
        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        protected CoreOutput(int uId) : base(uId) { }

        #endregion

        #region Object Overrides

        public override string ToString()
        {
            string returnValue = String.Format("CoreOutput [UID: {0}] ", UId);
            // The route details are shown only while connected, matching the format CoreInput
            // uses.
            return returnValue + (IsConnected
                                      ? String.Format("[conn idx: {0}] [in route: {1}]",
                                                      ConnectedSlotIndex, InputRoute)
                                      : "[DISCONNECTED]");
        }

        #endregion

        #region Abstract Properties

        /// <summary>
        /// Gets or sets the input route number.  
        /// </summary>
        public abstract int InputRoute { get; protected internal set; }

        #endregion

        /// <summary>
        /// Resets the input route.
        /// </summary>
        public abstract bool ResetInputRoute();
    }
}
