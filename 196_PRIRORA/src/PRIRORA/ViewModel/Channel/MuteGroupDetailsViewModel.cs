/*
 * Binds a mute group's detail controls, inherited from the bus details view model, to assigner
 * properties under an "MGDetails." scope indexed by the group's Number, so Number has to be set
 * before LoadInScope is called.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.ViewModel.Channel
{
    public class MuteGroupDetailsViewModel : BusDetailsViewModel, ILoadsInAssignerScope
    {
        public MuteGroupDetailsViewModel()
            : base()
        {
        }

        #region Number

        private int _number;
        public int Number 
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
            }
        } 

        #endregion

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (AssignerScope extendedScope = assignerScope.Extend("MGDetails."))
            {
                // Number is read here so that each group binds to its own indexed properties; if
                // it was never set it stays 0.
                extendedScope.Index = Number;
                extendedScope
                    .BuildAssignerControls(
                        new Dictionary<IBuildsAssignerControl, string>()
                    {
                        { Select,       "SelectButton" },
                        { Name,         "Name" },
                        { InOut,        "InOutButton" },
                        { Label,        "ButtonLabel" }
                    });
            }
        }
    }
}
