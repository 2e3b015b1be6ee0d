/*
 * Binds a VCA's select, name, in/out and label controls, all inherited from BusDetailsViewModel,
 * in a "VCADetails." extension of the caller's scope indexed by Number.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    public class VcaDetailsViewModel : BusDetailsViewModel, ILoadsInAssignerScope
    {
        public VcaDetailsViewModel()
        {

        }
        public int Number { get; set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var scope = assignerScope.Extend("VCADetails."))
            {
                scope.Index = Number;
                // Several scope names differ from the property names, such as "SelectButton" for
                // Select and "ButtonLabel" for Label.
                scope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                        {
                            {Select, "SelectButton"},
                            {Name, "Name"},
                            {InOut, "InOutButton"},
                            {Label, "ButtonLabel"},
                        });
            }
        }
    }
}
