/*
 * Presents one button per leg for an integer value held by the base class. The button whose index
 * equals the current value is checked, and only buttons inside the Min..Max range are enabled
 * while the output is valid. Buttons are built once in the constructor. Prepare events set which
 * buttons are enabled, display events set which one is checked, and a press sends the new index
 * through RequestSetValue.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using NetworkTypes;

    public class InputLegSelectionControlViewModel : RealAsIntAssignerControlViewModel
    {
        public InputLegSelectionControlViewModel (int numlegs)
        {
            // For numlegs 3 the buttons get indices 0, 1 and 2, because CreateLegButton subtracts
            // one from each one-based number.
            Buttons = CreateCollection(numlegs, CreateLegButton);
        }

        public ReadOnlyObservableCollection<IndexedButtonViewModel> Buttons { get; private set; }

        protected override void HandleDisplay (ValueEventArgs e)
        {
            base.HandleDisplay(e);

            foreach (var button in Buttons)
            {
                // A disabled button is never checked, even when its index matches the value.
                button.Checked = button.Enabled && RealAsIntValue == button.ButtonIndex;
            }
        }

        protected override void HandlePrepare (PrepareEventArgs e)
        {
            base.HandlePrepare(e);

            foreach (var button in Buttons)
            {
                button.Enabled = e.OutputValid == OutputValidity.Valid && button.ButtonIndex >= Min && button.ButtonIndex <= Max;
                // Clearing the check keeps an invalid output from showing a stale selection until
                // the next display event recomputes it.
                if (e.OutputValid != OutputValidity.Valid)
                {
                    button.Checked = false;
                }
            }
        }

        private void OnLegButtonPressed (object sender, EventArgs e)
        {
            IndexedButtonViewModel ibvm = sender as IndexedButtonViewModel;
            // Pressing the button that is already selected, or one outside Min..Max, sends
            // nothing.
            if (ibvm != null && ibvm.ButtonIndex >= Min && ibvm.ButtonIndex <= Max && ibvm.ButtonIndex != RealAsIntValue)
            {
                RequestSetValue(ibvm.ButtonIndex);
            }
        }

        private static ReadOnlyObservableCollection<T> CreateCollection<T> (int count, Func<int, T> converter)
        {
            // Enumerable.Range(1, count) yields 1 to count, so a count of zero gives an empty
            // collection and a negative count throws ArgumentOutOfRangeException.
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, count).Select(converter)));
        }

        private IndexedButtonViewModel CreateLegButton (int number)
        {
            return new IndexedButtonViewModel(number - 1) { PressedEvent = OnLegButtonPressed };
        }
    }
}
