using System;
using PRIRORA.NetworkTypes;

using System.Diagnostics.CodeAnalysis;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Args class for SaveStatusChanged event.
    /// </summary>
    public class SaveStatusEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Defaults to the first SaveStatus value until a subscriber-facing caller sets it.
        /// </summary>
        private SaveStatus currentSaveStatus;
        #endregion
        #region Constructors
        /// <summary>
        /// Initialize.
        /// </summary>
        public SaveStatusEventArgs() { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the current save status.
        /// </summary>
        public SaveStatus CurrentSaveStatus
        {
            get { return currentSaveStatus; }
            set { currentSaveStatus = value; }
        }
        #endregion
    }
}
