/*
 * Groups one numbered EQ band's controls: frequency, gain and Q values with their labels, select
 * and in switches, and a filter type button, all added as children. LoadInScope binds them in
 * three ways. The values and labels go through a child scope whose Index is the band number. The
 * switches go through the passed scope with the number appended to their names. The filter type
 * button loads in a scope extended with "B" plus the number, so band 3 builds "Select3" and "In3"
 * and loads its button under "B3".
 */
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public class EQBandVm : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly int _number;

        public EQBandVm(int number)
        {
            _number = number;
            // The properties are assigned inside the array initializer, so each is set and
            // registered as a child in one step.
            AddChildren(new ViewModel[]
                            {
                                Frequency = new RealAssignerControlViewModel(), 
                                FreqLabel = new LabelDisplayViewModel(), 
                                Gain = new RealAssignerControlViewModel(), 
                                GainLabel = new LabelDisplayViewModel(),
                                Q = new RealAssignerControlViewModel(), 
                                QLabel = new LabelDisplayViewModel(),
                                Select = new LedSwitchAssignerControlViewModel(), 
                                In = new LedSwitchAssignerControlViewModel(), 
                                FilterTypeButton = new FilterTypeButtonVm()
                            });
        }

        public int Number
        {
            get { return _number; }
        }

        public LedSwitchAssignerControlViewModel Select { get; private set; }
        public LedSwitchAssignerControlViewModel In { get; private set; }
        public RealAssignerControlViewModel Frequency { get; private set; }
        public LabelDisplayViewModel FreqLabel { get; private set; }
        public RealAssignerControlViewModel Gain { get; private set; }
        public LabelDisplayViewModel GainLabel { get; private set; }
        public RealAssignerControlViewModel Q { get; private set; }
        public LabelDisplayViewModel QLabel { get; private set; }
        public FilterTypeButtonVm FilterTypeButton { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // These names are the same for every band; only the new scope's Index, set to Number,
            // tells the bands apart.
            new AssignerScope(assignerScope) { Index = Number }.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { Frequency, "Frequency" },
                        { Gain, "Gain" },
                        { Q, "Q" },
                        { FreqLabel, "FreqDisplay" },
                        { GainLabel, "GainDisplay" },
                        { QLabel, "QDisplay" },
                    });

            // These go in the passed scope itself and carry the number in their names, e.g. band 2
            // gives "Select2" and "In2".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                        { Select, ("Select" + Number)},
                        { In, ("In" + Number)}
                });

            // FilterTypeButtonVm builds its own Type1 to Type3 and FilterType names inside this
            // extended scope.
            assignerScope.Extend("B" + Number).Load(FilterTypeButton);
        }
    }
}
