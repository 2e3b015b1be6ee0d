/*
 * Tracks an on/off LED state for an assigner control and reacts only to changes: switching on
 * swaps this control's own function groups, and switching off is handed to the shared LED-driven
 * swapper. Prepare must run before Display, because Display acts only while the latest prepare
 * arguments report valid output, and an invalid prepare forces the state off.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
    internal class ActivityInvoker : AssignerControl
    {
        public ActivityInvoker(string name, AssignerRegularity regularity, int firstIndex, int secondIndex, LedDrivenGroupSwapper ledSwapper) : base(name, regularity, firstIndex, secondIndex)
        {
            functionGroupSwapper = new FunctionGroupSwapper();
            ledDrivenGroupSwapper = ledSwapper;
        }

        /// <summary>
        /// Reads false until a state is first set, because ledOn starts as null.
        /// </summary>
        public bool FindEditor => ledOn.GetValueOrDefault();

        public FunctionGroupSwapper FunctionGroupSwapper => functionGroupSwapper;

        public override void Display(ValueEventArgs e)
        {
            PrepareEventArgs args = prepareArgs;
            // With no prepare yet or invalid output, LED values are ignored, so the state stays
            // off after an invalid prepare.
            if (args != null && args.OutputValid == OutputValidity.Valid)
            {
                if (e is LedValueEventArgs ledValueEventArgs)
                {
                    SetLedState(ledValueEventArgs.LedStatus == LedStatus.Valid);
                }
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            prepareArgs = e;
            if (prepareArgs.OutputValid != OutputValidity.Valid)
            {
                SetLedState(false);
            }
        }

        private void SetLedState(bool isOn)
        {
            // A null ledOn means no state has been set, so the first call acts even when turning
            // off; repeating the current value does nothing.
            if (!ledOn.HasValue || ledOn.Value != isOn)
            {
                ledOn = isOn;
                if (isOn)
                {
                    FunctionGroupSwapper.Swap();
                    return;
                }
                HandleSwitchOff();
            }
        }

        private void HandleSwitchOff()
        {
            ledDrivenGroupSwapper.HandleLedSwitchOff();
        }

        private bool? ledOn;
        private readonly FunctionGroupSwapper functionGroupSwapper;
        private readonly LedDrivenGroupSwapper ledDrivenGroupSwapper;
        private PrepareEventArgs prepareArgs;
    }
}
