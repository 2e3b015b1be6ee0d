/*
 * Models a three-way filter type selector with one LED switch per type and a label showing the
 * filter type. CycleCommand moves the selection by pressing the switch after the one whose LED is
 * lit. It reads the LED states on every call rather than keeping its own position, so it follows
 * whatever state the switches report.
 */
using System.Collections.Generic;
using System.Windows.Input;
using AttachedCommandBehavior;

namespace PRIRORA.UIFramework.Assigner
{
    public class FilterTypeButtonVm : ContainerViewModel, ILoadsInAssignerScope
    {
        public FilterTypeButtonVm()
        {
            AddChildren(new ViewModel[]
                            {
                                BandType1 = new LedSwitchAssignerControlViewModel(),
                                BandType2 = new LedSwitchAssignerControlViewModel(),
                                BandType3 = new LedSwitchAssignerControlViewModel(),
                                BandFilterType = new LabelDisplayViewModel()
                            });

            // The command parameter is ignored.
            _cycleCommand = new SimpleCommand { ExecuteDelegate = x => Cycle() };
        }

        public LedSwitchAssignerControlViewModel BandType1 { get; private set; }
        public LedSwitchAssignerControlViewModel BandType2 { get; private set; }
        public LedSwitchAssignerControlViewModel BandType3 { get; private set; }
        public LabelDisplayViewModel BandFilterType { get; private set; }
        private readonly ICommand _cycleCommand;

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { BandType1, "Type1" },
                        { BandType2, "Type2" },
                        { BandType3, "Type3" },
                        { BandFilterType, "FilterType" }
                    });
            // The label length limit is set only when loaded in a scope, not in the constructor.
            BandFilterType.MaxLabelLength = 6;
        }

        /// <summary>
        /// Type1 lit presses Type2, Type2 lit presses Type3, otherwise (Type3 lit or none lit)
        /// Type1 is pressed; Type1 is tested first, so if Type1 and Type2 are both lit, Type2 is
        /// pressed. The method only sends presses and never sets an LED itself.
        /// </summary>
        public void Cycle()
        {
            if (BandType1.BoolLedState)
            {
                BandType2.SendPress();
                return;
            }

            if (BandType2.BoolLedState)
            {
                BandType3.SendPress();
                return;
            }

            BandType1.SendPress();
        }

        public ICommand CycleCommand
        {
            get { return _cycleCommand; }
        }
    }
}
