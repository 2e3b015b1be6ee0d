using System;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkUtils.Common;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.DiagnosticsUtils;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Generic status appender - use this for getting additional Status strings in to the Status Bar
    /// </summary>
    public class ProjectStatusAssignerFunction<TArg> : AssignerFunction where TArg : ValueEventArgs
    {
        #region Constructors

        public ProjectStatusAssignerFunction(
            string name, 
            AssignerRegularity regularity, 
            int regular,
            int index, 
            ValueEventArgs initialValue,
            DisplayAs displayAs)
            : base(name, regularity, regular, index, displayAs, initialValue, InputValidity.Any,  OutputValidity.Any, DisplayUnits.None, LedColourType.Off, true)
        {
        }

        #endregion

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
