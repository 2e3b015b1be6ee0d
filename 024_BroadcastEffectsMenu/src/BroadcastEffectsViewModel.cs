/*
 * Passes a QuickControlLabelsViewModel in at construction and exposes it read-only on an
 * EffectsViewModel subclass, so the label data travels with the effects view model.
 */
using PRIRORA.QuickControlLabels.Data;

using PRIRORA.Effects.ViewModels.Broadcast;

namespace BroadcastEffectsMenu
{
    // Inheriting from EffectsViewModel makes this view model work with EffectsMenu control.
    internal class BroadcastEffectsViewModel : EffectsViewModel
    {
        /// <summary>
        /// Set once in the constructor and never reassigned; it holds whatever argument was passed,
        /// including null.
        /// </summary>
        private readonly QuickControlLabelsViewModel _quickControlLabelsViewModel;

        public BroadcastEffectsViewModel(QuickControlLabelsViewModel quickControlLabelsViewModel)
        {
            _quickControlLabelsViewModel = quickControlLabelsViewModel;
        }

        public QuickControlLabelsViewModel QuickControlLabelsViewModel
        {
            get { return _quickControlLabelsViewModel; }
        }
    }
}
