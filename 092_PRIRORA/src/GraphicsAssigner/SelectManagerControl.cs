/*
 * Control side of one select switch. It takes prepare data and forwards it to its owning
 * SelectSwitch, which hands it on to the switch's function. It takes LED display values, records
 * whether the LED counts as on, and forwards either that value or the manager's on-value to the
 * same SelectSwitch.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace GraphicsAssigner
{
    internal class SelectManagerControl : AssignerControl
    {
        private readonly SelectSwitch eventArgs;

        private bool isOn;

        public SelectManagerControl(FunctionId functionId, SelectSwitch eventArgs)
            : base(functionId.Name + ".SelectMgrCtrl",
                functionId.Regularity, functionId.Regular, functionId.Index)
        {
            this.eventArgs = eventArgs;
        }

        public bool IsOn
        {
            get
            {
                return isOn;
            }
            private set
            {
                isOn = value;
            }
        }
    
        public override void Prepare(PrepareEventArgs prepareEventArgs)
        {

            if (eventArgs != null)
            {
                eventArgs.Prepare(prepareEventArgs);
            }
        }

        public override void Display(ValueEventArgs eventArgs)
        {
            var args = eventArgs as LedValueEventArgs;

            if (args != null)
            {
                LedStatus ledStatus = args.LedStatus;

                // Off and Flashing both count as not on, and any other LED status sets IsOn to
                // true.
                IsOn = ledStatus != LedStatus.Off && ledStatus != LedStatus.Flashing;

                if (this.eventArgs != null)
                {
                    // When the switch is on and the group's manager supplies OnArgs, those replace
                    // the incoming LED value; otherwise the original LED args are forwarded.
                    this.eventArgs.Display(IsOn
                        && this.eventArgs.Group.Manager.OnArgs != null
                            ? this.eventArgs.Group.Manager.OnArgs
                            : args);
                }
            }
        }


    }
}
