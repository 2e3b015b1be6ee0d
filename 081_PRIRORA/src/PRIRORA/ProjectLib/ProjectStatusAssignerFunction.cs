using System;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.TalbeVik.Platform.FileSystem;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Generic status appender - use this for getting additional Status strings in to the Status Bar
    /// </summary>
    public class ProjectStatusAssignerFunction<TArg> : AssignerFunction where TArg : ValueEventArgs
    {
        #region Constructors

        /// <summary>
        /// Values reach the displays only through SendToDisplays. Input from the assigner is
        /// ignored.
        /// </summary>
        public ProjectStatusAssignerFunction(
            string name, 
            AssignerRegularity regularity, 
            int regular,
            int index, 
            ValueEventArgs initialValue,
            DisplayAs displayAs = DisplayAs.BaseType)
            : base(name, regularity, regular, index, displayAs, initialValue, InputValidity.Valid,  OutputValidity.Valid, DisplayUnits.None, LedColourType.Off, true)
        {
        }

        #endregion

        /// <summary>The value last sent to the displays, at first the initial value.</summary>
        public TArg CurValue => (TArg)LastDisplayedValue;

        /// <summary>
        /// Anything that is not a TArg, null included, throws ArgumentException instead of reaching
        /// the displays.
        /// </summary>
        public override void SendToDisplays(ValueEventArgs e)
        {
            if (e is TArg)
            {
                base.SendToDisplays(e);
            }
            else
            {
                throw new ArgumentException("ProjectStatusAssignerFunction: Bad input type.", "e");
            }
        }

        #region Protected Methods

        protected override void Input(ValueEventArgs valEvArg)
        {
        }

        #endregion
    }
}
