/*
 * Groups a single filter band's select and in switches, its frequency value and that value's
 * label, registered as children in the constructor. LoadInScope builds them under fixed names in
 * the given scope. Unlike EQBandVm, it adds no index of its own, so only the caller's scope tells
 * one such band from another.
 */
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public class FilterBandVm : ContainerViewModel, ILoadsInAssignerScope
    {
        public FilterBandVm()
        {
            AddChildren(new ViewModel[]
                            {
                                Select = new LedSwitchAssignerControlViewModel(), 
                                Frequency = new RealAssignerControlViewModel(),
                                In = new LedSwitchAssignerControlViewModel(),
                                FreqLabel = new LabelDisplayViewModel()
                            });
        }

        public LedSwitchAssignerControlViewModel Select { get; private set; }
        public RealAssignerControlViewModel Frequency { get; private set; }
        public LedSwitchAssignerControlViewModel In { get; private set; }
        public LabelDisplayViewModel FreqLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The label is built as "Display", not "FreqDisplay" as in EQBandVm.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                    {
                                                        { Select, "Select" },
                                                        { Frequency, "Frequency" },
                                                        { In, "In" },
                                                        { FreqLabel, "Display" }
                                                    });
        }
    }
}
