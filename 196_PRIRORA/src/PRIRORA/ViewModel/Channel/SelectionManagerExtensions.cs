/*
 * Extension methods that add click-to-toggle and range selection to the strips of a selection
 * manager, across its banks. PerformManagedSelection either toggles one strip and records it as
 * the anchor in LastSelectedStrip, or, when IsRangeSelection reports a range, copies the anchor's
 * select state onto every strip between the anchor and the clicked strip in bank order.
 */
using System;
using System.Linq;


namespace PRIRORA.ViewModel.Channel
{
    public static class SelectionManagerExtensions
    {
        /// <summary>
        /// With no target the switch is always pressed; with a target it is pressed only when the
        /// LED differs, so strips already in the wanted state are left alone. A null strip is
        /// ignored.
        /// </summary>
        private static void ToggleSelect(ISelectionStrip strip, bool? targetState = null)
        {
            if (strip == null)
                return;

            if (!targetState.HasValue || targetState.Value != strip.SelectSwitch.BoolLedState)
                strip.SelectSwitch.SendPress();
        }

        /// <summary>
        /// A range needs an anchor strip that differs from the clicked one, and either touches on
        /// that anchor or Shift held on the keyboard.
        /// </summary>
        private static bool IsRangeSelection(ISelectionStrip selectedStrip, ISelectionStrip lastSelectedStrip)
        {
            return lastSelectedStrip != null && lastSelectedStrip != selectedStrip && (
                lastSelectedStrip.HasTouches ||
                (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift);
        }

        public static void ConfigureManagedStrips(this ISelectionManager manager)
        {
            foreach (ISelectionStrip strip in manager.Banks.SelectMany(bank => bank.Strips))
            {
                strip.SelectionManager = manager;
            }
        }

        private static void SelectRange(this ISelectionManager manager, ISelectionStrip fromStrip, ISelectionStrip toStrip)
        {
            // The anchor's current LED state is the target for the whole range, so an anchor that
            // is on selects the range and one that is off deselects it.
            bool targetState = fromStrip.SelectSwitch.BoolLedState;

            var banks = manager.Banks.ToList();
            ISelectionBank fromBank = banks.FirstOrDefault(bank => bank.Strips.Contains(fromStrip));
            ISelectionBank toBank = banks.FirstOrDefault(bank => bank.Strips.Contains(toStrip));
            if (fromBank == null || toBank == null)
                return;

            int fromBankIndex = banks.IndexOf(fromBank);
            int toBankIndex = banks.IndexOf(toBank);
            int fromStripIndex = fromBank.Strips.ToList().IndexOf(fromStrip);
            int toStripIndex = toBank.Strips.ToList().IndexOf(toStrip);
            int firstBankIndex = Math.Min(fromBankIndex, toBankIndex);
            int lastBankIndex = Math.Max(fromBankIndex, toBankIndex);
            int firstStripIndex = Math.Min(fromStripIndex, toStripIndex);
            int lastStripIndex = Math.Max(fromStripIndex, toStripIndex);

            // Across banks the bounds follow bank order, not strip number: with the anchor at
            // strip 5 of bank 0 and the click at strip 1 of bank 2, bank 0 covers strip 5 to its
            // end, bank 1 all its strips, and bank 2 strips 0 to 1; swapping the two gives the
            // same span.
            if (firstBankIndex != lastBankIndex)
            {
                firstStripIndex = firstBankIndex == fromBankIndex ? fromStripIndex : toStripIndex;
                lastStripIndex = lastBankIndex == toBankIndex ? toStripIndex : fromStripIndex;
            }

            for (int bankIndex = firstBankIndex; bankIndex <= lastBankIndex; bankIndex++)
            {
                ISelectionBank currentBank = banks.ElementAt(bankIndex);
                int rangeStart = bankIndex == firstBankIndex ? firstStripIndex : 0;
                int rangeEnd = bankIndex == lastBankIndex ? lastStripIndex : currentBank.Strips.Count() - 1;

                for (int stripIndex = Math.Min(rangeStart, rangeEnd); stripIndex <= Math.Max(rangeStart, rangeEnd); stripIndex++)
                {
                    ToggleSelect(currentBank.Strips.ElementAt(stripIndex), targetState);
                }
            }
        }

        public static void PerformManagedSelection(this ISelectionManager manager, ISelectionStrip selectedStrip)
        {
            if (selectedStrip == null)
            {
                return;
            }

            if (IsRangeSelection(selectedStrip, manager.LastSelectedStrip))
            {
                // LastSelectedStrip is not updated here, so the anchor stays in place for further
                // range selections.
                manager.SelectRange(manager.LastSelectedStrip, selectedStrip);
                return;
            }

            manager.LastSelectedStrip = selectedStrip;
            ToggleSelect(selectedStrip);
        }
    }
}
